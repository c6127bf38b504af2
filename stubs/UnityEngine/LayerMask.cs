// Stand-in for the game engine (UnityEngine): a set of layers as bits, and the layer names.
namespace UnityEngine
{
    public struct LayerMask
    {
        // The engine's built-in layers (0-5), then the project's own user layers from 8 on, as its layer
        // settings would list them: the names the game's code asks for.
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "2DUI", "2DUI_Front", "CutScene", "Tutorial" };

        int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        // The layer's index, or -1 for a name no layer holds.
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < names.Length; i++)
                if (names[i] != null && names[i] == layerName) return i;
            return -1;
        }

        public static string LayerToName(int layer) => layer >= 0 && layer < names.Length ? names[layer] ?? "" : "";

    }
}
