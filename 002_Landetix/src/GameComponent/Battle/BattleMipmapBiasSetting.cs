/*
 * Once, at Start, sets the mipmap bias of the main texture on the renderer's shared material; the
 * texture object is shared, so every material using it gets the bias.
 */
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Renderer))]
    public class BattleMipmapBiasSetting : MonoBehaviour
    {
        [SerializeField]
        private float mipMapBias = 0.0f;

        void Start()
        {
            UpdateMipmapBias();
        }

        private void UpdateMipmapBias()
        {
            Renderer renderer = GetComponent<Renderer>();
            if ((renderer != null) &&
                (renderer.sharedMaterial != null) &&
                (renderer.sharedMaterial.mainTexture != null))
            {
                renderer.sharedMaterial.mainTexture.mipMapBias = mipMapBias;
            }
               
        }
    }
}
