// Stand-in for the UI toolkit plug-in (NGUI): the draw-call side of panels. Nothing is rendered,
// so only the clipping kinds and the render callback's type are kept.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping
    {
        None = 0,
        TextureMask = 1,
        SoftClip = 3,
        ConstrainButDontClip = 4,
    }

    public delegate void OnRenderCallback(Material mat);

    /// <summary>Frees the draw calls no panel uses; with no renderer there are none to free.</summary>
    public static void ReleaseInactive() { }
}
