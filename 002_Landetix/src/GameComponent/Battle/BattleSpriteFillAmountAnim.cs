/*
 * Copies a serialized fill amount onto the UIBasicSprite on the same object at the end of every
 * frame, in edit mode as well. Any change to animatedFillAmount, from the inspector or from an
 * animation that writes the field, therefore shows up on the sprite.
 */
using Landetix.GameComponent;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// スプライト充填量アニメーションを処理するコンポーネントです。
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(UIBasicSprite))]
    public class BattleSpriteFillAmountAnim : GameBehaviour
    {
        /// <summary>
        /// スプライトの情報
        /// </summary>
        [SerializeField]
        private UIBasicSprite uiSpriteCache;

        /// <summary>
        /// スプライトのフィルアマウント値
        /// </summary>
        [SerializeField]
        public float animatedFillAmount = 1.0f;

        /// <summary>
        /// スプライトの情報
        /// </summary>
        private UIBasicSprite uiSprite
        {
            get
            {
                // Looked up on first use when the serialized reference is empty; RequireComponent
                // keeps a UIBasicSprite on this object.
                if (this.uiSpriteCache == null)
                {
                    this.uiSpriteCache = base.gameObject.GetComponent<UIBasicSprite>();
                }
                return this.uiSpriteCache;
            }
        }

        /// <summary>
        /// 更新を行います。
        /// </summary>
        private void LateUpdate()
        {
            // Writes only when the values differ, so an unchanged fill amount is not reassigned
            // every frame.
            if (this.uiSprite != null && this.uiSprite.fillAmount != this.animatedFillAmount)
            {
                this.uiSprite.fillAmount = this.animatedFillAmount;
            }
        }
    }
}
