/*
 * Every LateUpdate, in edit mode too, copies the public fillAmount onto the sprite on this object
 * and onto every sprite in the extra array, so one value drives several fills. Sprites are written
 * only when their fill actually differs, and null array entries are skipped.
 */
using UnityEngine;
using Landetix;

namespace Landetix.GameComponent.Common.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(UIBasicSprite))]
    public class AnimatedSpriteFillAmount : GameBehaviour
    {
        [SerializeField]
        private UIBasicSprite uiSpriteCache;
        [SerializeField]
        public float fillAmount = 1f;
        [SerializeField]
        private UIBasicSprite[] uiSpriteArray = new UIBasicSprite[0];

        /// <summary>
        /// Looks up the sprite lazily and caches it in the serialized field for later calls.
        /// </summary>
        private UIBasicSprite uiSprite
        {
            get
            {
                if (uiSpriteCache == null)
                {
                    uiSpriteCache = this.gameObject.GetComponent<UIBasicSprite>();
                }
                return uiSpriteCache;
            }
        }

        void LateUpdate()
        {
            if (uiSprite != null)
            {
                if (uiSprite.fillAmount != fillAmount)
                {
                    uiSprite.fillAmount = fillAmount;
                }
            }

            for (int i = 0; i < uiSpriteArray.Length; ++i)
            {
                UIBasicSprite each = uiSpriteArray[i];
                if (each != null)
                {
                    if (each.fillAmount != fillAmount)
                    {
                        each.fillAmount = fillAmount;
                    }
                }
            }
        }
    }
}
