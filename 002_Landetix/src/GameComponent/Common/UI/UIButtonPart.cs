/*
 * In every LateUpdate, mirrors a button's enabled state onto a sprite name and copies the color of
 * the button's tween target onto another widget. LateUpdate places this after every Update of the
 * frame.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
    /// <summary>
    /// UIButtonの有効状態に合わせてスプライトとカラーを反映させる。
    /// </summary>
    public class UIButtonPart : GameBehaviour {
        [SerializeField]
        private UIButton uiButton;
        [SerializeField]
        private UISprite uiSprite;
        [SerializeField]
        private string enabledSpriteName;
        [SerializeField]
        private string disabledSpriteName;
        [SerializeField]
        private UIWidget uiWidget;

        void LateUpdate()
        {
            if (this.uiSprite != null)
            {
                // Names are compared first, so the sprite is only assigned when it changes.
                if (this.uiButton.isEnabled && this.uiSprite.spriteName != this.enabledSpriteName)
                {
                    this.uiSprite.spriteName = this.enabledSpriteName;
                }
                if (!this.uiButton.isEnabled && this.uiSprite.spriteName != this.disabledSpriteName)
                {
                    this.uiSprite.spriteName = this.disabledSpriteName;
                }
            }
            
            // Color copying is skipped when either widget is missing.
            if (this.uiWidget != null && this.uiButton.tweenTarget != null)
            {
                var widget = this.uiButton.tweenTarget.GetComponent<UIWidget>();
                if (widget != null) this.uiWidget.color = widget.color;
            }
        }
    }
}
