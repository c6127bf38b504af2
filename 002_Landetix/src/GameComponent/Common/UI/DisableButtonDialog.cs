/*
 * Dialog base that can switch off every UIButton listed in its serialized array by clearing each
 * button's isEnabled flag.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
    /// <summary>
    /// ボタンを無効化できるダイアログクラス。
    /// </summary>
    public class DisableButtonDialog : GameDialogBase
    {
        // 無効化するボタン。
        [SerializeField]
        private UIButton[] buttons;

        /// <summary>
        /// 全てのボタンを無効化する。
        /// </summary>
        protected void DisableAllButtons()
        {
            foreach (UIButton button in buttons)
            {
                button.isEnabled = false;
            }
        }
    }
}
