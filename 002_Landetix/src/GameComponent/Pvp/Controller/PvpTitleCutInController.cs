/*
 * Shows a title cut-in texture and its particle effect, then destroys its own GameObject once
 * EndAnimation has been called. The texture comes either from a resource-cache path or directly.
 * When the optional additive texture is assigned, it receives the same texture in both its
 * material and mainTexture.
 */
using Landetix.Library.Resource;
using Landetix.GameComponent.Battle;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpTitleCutInController : GameBehaviour
    {
        private bool isEnded = false;

        [SerializeField]
        private UITexture titleTexture;
        [SerializeField]
        private UITexture additiveTexture;
        [SerializeField]
        private BattleUIParticlePlayer battleUIParticlePlayer;

        public void Initialize(string texturePath, IResourceCache resourceCache)
        {
            var texture = resourceCache.GetResource<Texture2D>(texturePath);
            // A path missing from the cache leaves both textures unchanged rather than clearing
            // them.
            if (texture != null)
            {
                titleTexture.mainTexture = texture;
                if (additiveTexture != null)
                {
                    additiveTexture.material.SetTexture("_MainTex", texture);
                    additiveTexture.mainTexture = texture;
                }
            }
        }

        public void Initialize(Texture2D texture)
        {
            titleTexture.mainTexture = texture;
            if (additiveTexture != null)
            {
                additiveTexture.material.SetTexture("_MainTex", texture);
                additiveTexture.mainTexture = texture;
            }
        }

        /// <summary>
        /// Destruction happens on the next Update after EndAnimation.
        /// </summary>
        private void Update()
        {
            if (isEnded)
            {
                Destroy(gameObject);
            }
        }

        public void PlayEffect()
        {
            // After EndAnimation the effect is no longer played.
            if (isEnded)
            {
                return;
            }
            battleUIParticlePlayer.Show(false);
        }

        public void EndAnimation()
        {
            isEnded = true;
        }
    }
}
