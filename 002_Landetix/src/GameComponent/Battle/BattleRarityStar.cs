/*
 * Keeps a widget's RGB fixed to BattleStatusFramePartsBase.defaultColor while keeping whatever
 * alpha the widget has at that moment. It reapplies this on Start and on every Update, so fades
 * driven by other components still take effect while the hue stays constant.
 */
namespace Landetix.GameComponent.Battle
{
    using UnityEngine;

    /// <summary>
    /// アルファ値だけを自身で調整して色を設定する
    /// </summary>
    [RequireComponent(typeof(UIWidget))]
    public class BattleRarityStar : GameBehaviour
    {
        private UIWidget _uiWidgetCache;
        
        /// <summary>
        /// Spriteのキャッシュ
        /// </summary>
        private UIWidget uiWidget
        {
            get
            {
                if (this._uiWidgetCache == null)
                {
                    // Fetched once on first access. RequireComponent guarantees a UIWidget on this
                    // GameObject.
                    this._uiWidgetCache = base.GetComponent<UIWidget>();
                }
                return this._uiWidgetCache;
            }
        }

        /// <summary>
        /// アルファ値だけ自身で調整して色を更新する
        /// </summary>
        private void UpdateWidgetColor()
        {
            var color = BattleStatusFramePartsBase.defaultColor;
            // Only alpha comes from the widget. For example, a widget fading at alpha 0.4 becomes
            // defaultColor's RGB with an alpha of 0.4.
            color.a = this.uiWidget.color.a;
            this.uiWidget.color = color;
        }

        /// <summary>
        /// 最初のframe
        /// </summary>
        private void Start()
        {
            this.UpdateWidgetColor();
        }

        /// <summary>
        /// 毎frame
        /// </summary>
        private void Update()
        {
            this.UpdateWidgetColor();
        }
    }
}
