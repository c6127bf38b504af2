/*
 * Copies a serialized color onto the UIWidget on the same object at the end of every frame, in
 * edit mode as well. Any change to animColor, whether from the inspector or from an animation that
 * writes the field, therefore shows up on the widget.
 */
using Landetix.GameComponent;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// NGUIウィジットカラーアニメーションを処理するコンポーネントです。
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(UIWidget))]
    public class BattleNGUIWidgetColorAnim : GameBehaviour
    {
        /// <summary>
        /// ウィジットの情報を格納
        /// </summary>
        [SerializeField]
        private UIWidget uiWidgetCache;

        /// <summary>
        /// カラーアニメ設定値
        /// </summary>
        [SerializeField]
        public Color animColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);

        /// <summary>
        /// ウィジットの情報を取得する
        /// </summary>
        private UIWidget uiWidget
        {
            get
            {
                // Looked up on first use when the serialized reference is empty; RequireComponent
                // keeps a UIWidget on this object.
                if (this.uiWidgetCache == null)
                {
                    this.uiWidgetCache = base.gameObject.GetComponent<UIWidget>();
                }
                return this.uiWidgetCache;
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        private void LateUpdate()
        {
            // Writes only when the colors differ, so an unchanged color is not reassigned to the
            // widget every frame.
            if (this.uiWidget != null && this.uiWidget.color != this.animColor)
            {
                this.uiWidget.color = this.animColor;
            }
        }
    }
}
