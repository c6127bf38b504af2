/*
 * Draws a character bust-up on a UITexture. SetCharaImage loads the main and mask textures for a
 * character id from the resource cache and binds them to a fresh copy of sourceMaterial. A render
 * hook set by Initialize applies charaTextureOffset to the main texture each time the widget
 * renders. Initialize runs from Awake unless enableAutoInit is off, in which case the owner must
 * call it.
 */
namespace Landetix.GameComponent.Battle
{
    using UnityEngine;
    using Landetix.GameComponent.Common;
    using Landetix.Library.Resource;
    using Debug = global::Debug;

    public class BattleCharaBustup : GameBehaviour
    {
        [SerializeField]
        public UITexture charaTexture;
        [SerializeField]
        public Vector2 charaTextureOffset;
        [SerializeField]
        public Material sourceMaterial;
        [SerializeField]
        public bool enableAutoInit = true;

        private void Awake()
        {
            if (enableAutoInit)
            {
                Initialize();
            }
        }

        public void Initialize()
        {
            if (this.charaTexture != null)
            {
                this.charaTexture.onRender = SetOffset;
            }
        }

        /// <summary>
        /// Each call builds a new material from sourceMaterial, so one bust-up's textures never
        /// change the source or another bust-up.
        /// </summary>
        private void SetCharaImageInternal(Texture2D mainTex, Texture2D maskTex)
        {
            Material newMaterial = new Material(this.sourceMaterial);
            newMaterial.CopyPropertiesFromMaterial(this.sourceMaterial);

            newMaterial.SetTexture("_MainTex", mainTex);
            newMaterial.SetTexture("_MaskTex", maskTex);

            this.charaTexture.material = newMaterial;
            this.charaTexture.mainTexture = mainTex;
        }

        /// <summary>
        /// The id is cast to uint to build the asset paths, so it must not be negative.
        /// </summary>
        public void SetCharaImage(int charaId)
        {
            if (this.charaTexture == null)
            {
                Debug.LogError("charaTexture is null");
                return;
            }

            string mainTexAssetName = Path.Character.BustUpStill((uint)(charaId));
            Texture2D mainTex = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(mainTexAssetName);
            string maskTexAssetName = Path.Character.BustUpStillMask((uint)(charaId));
            Texture2D maskTex = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(maskTexAssetName);

            SetCharaImageInternal(mainTex, maskTex);
        }

        /// <summary>
        /// Runs on every render through onRender, so the offset still holds after SetCharaImage
        /// swaps in a new material.
        /// </summary>
        private void SetOffset(Material mat)
        {
            if (mat != null)
            {
                mat.SetTextureOffset("_MainTex", charaTextureOffset);
            }
        }
    }
}
