/*
 * Handles the footer's prepare-state buttons: back to top, go to battle, and the boost toggle held
 * in RmcBattleBoostButton. Initialize hands the battle power model to the boost button. Setup
 * stores the two tap callbacks and passes the boost state and the boost callbacks on. Show,
 * HideBoostButtonEffect and RefreshBoostButton forward to the boost button.
 */
using System;
using UnityEngine;
using Landetix.Model.RankMatch;

namespace Landetix.GameComponent.RankMatch
{
    /// <summary>
    /// 編成画面が表示されているときの RmcFooter を操作するクラスです。
    /// </summary>
    public class RmcFooterPrepareController : GameBehaviour
    {
        /// <summary>
        /// Set by Setup. The tap handlers skip a null callback, so taps before Setup do nothing.
        /// </summary>
        private Action onTapGoBackToTopButton;
        private Action onTapGoToBattleButton;
        [SerializeField] private RmcBattleBoostButton boostButton = null;

        public void Initialize(RmcBattlePowerModel battlePowerModel)
        {
            boostButton.Initialize(battlePowerModel);
        }

        /// <summary>
        /// RMCフッターの編成画面を初期化します。
        /// </summary>
        /// <param name="onTapGobackToTopButton">戻るボタンがタップされたときの処理。</param>
        /// <param name="onTapGoToBattleButton">戦闘に出るボタンがタップされたときの処理。</param>
        /// <param name="onTapBoostOnButton">ブーストボタンがオンにされたときの処理。</param>
        /// <param name="isBoostOn">ブーストがオンかどうか。</param>
        public void Setup(bool isBoostOn, Action onTapGobackToTopButton, Action onTapGoToBattleButton, Func<bool> onTapBoostOnButton, Action onTapBoostOffButton)
        {
            this.onTapGoBackToTopButton = onTapGobackToTopButton;
            this.onTapGoToBattleButton = onTapGoToBattleButton;
            // The boost callbacks are not kept here; only the boost button holds them.
            boostButton.Setup(isBoostOn, onTapBoostOnButton, onTapBoostOffButton);
        }

        public void Show()
        {
            boostButton.Show();
        }

        /// <summary>
        /// サポートバトルボタンの光るアニメーションを止めます。
        /// </summary>
        public void HideBoostButtonEffect()
        {
            boostButton.HideBoostButtonEffect();
        }

        // サポートバトルボタンを再表示します。戦闘準備画面が再び出される時に呼ばれます。
        public void RefreshBoostButton()
        {
            boostButton.RefreshButton();
        }

        /// <summary>
        /// 戻るボタンがタップされたときに呼ばれます。
        /// </summary>
        public void OnTapGoBackToTopButton()
        {
            if (onTapGoBackToTopButton != null)
            {
                onTapGoBackToTopButton();
            }
        }

        /// <summary>
        /// 戦闘に出るボタンがタップされたときに呼ばれます。
        /// </summary>
        public void OnTapGoToBattleButton()
        {
            if (onTapGoToBattleButton != null)
            {
                onTapGoToBattleButton();
            }

            // The flag is set on the boost button after the caller's callback has run, and also
            // when that callback is null.
            boostButton.HasTappedGoToBattleButton = true;

            if (RmcUIController.Instance.IsUIPrepareCtrlInstantiated)
            {
                // The prepare UI is asked to disable its battle power tick and hide only when
                // RmcUIController reports that it is instantiated.
                RmcUIController.Instance.UIPrepareCtrl.DisableBattlePowerTickAndHide();
            }
        }
    }
}
