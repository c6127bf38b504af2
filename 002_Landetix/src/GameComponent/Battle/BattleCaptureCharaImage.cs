/*
 * Builds the cut-in's character image by loading a character's still and its mask from the
 * resource cache. It gives each of two UI textures a new material holding those textures plus a
 * shared circle mask.
 */
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.Library.Resource;
using Landetix.GameComponent.Battle;

namespace Landetix.GameComponent.Battle
{
    public class BattleCaptureCharaImage : GameBehaviour
    {
        [SerializeField]
        private UITexture uiTexture = null;

        [SerializeField]
        private UITexture uiTextureAdd = null;

        [SerializeField]
        private Texture2D captureCharaCircleMask;

        public void SetCharaImage(int _charaId)
        {
            uint charaId = (uint)_charaId;
            string pathStill = Path.Character.BustUpStill(charaId);

            Texture2D tex = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(pathStill);

            string pathMask = Path.Character.BustUpStillMask(charaId);
            Texture2D texMask = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(pathMask);

            // Copying the material keeps the change off the material the UITexture started with.
            // The three texture properties must exist in its shader.
            Material newMaterial = new Material(uiTexture.material);
            newMaterial.SetTexture("_MainTex", tex);
            newMaterial.SetTexture("_MaskTex", texMask);
            newMaterial.SetTexture("_Mask2ndTex", captureCharaCircleMask);

            uiTexture.material = newMaterial;

            Material newMaterialAdd = new Material(uiTextureAdd.material);
            newMaterialAdd.SetTexture("_MainTex", tex);
            newMaterialAdd.SetTexture("_MaskTex", texMask);
            newMaterialAdd.SetTexture("_Mask2ndTex", captureCharaCircleMask);

            uiTextureAdd.material = newMaterialAdd;

            // Missing textures are only reported, and only after the materials have been assigned.
            if (tex == null || texMask == null)
            {
                Debug.LogWarning("failed to load assetbundle textue : " + pathStill);
            }
        }
    }
}
