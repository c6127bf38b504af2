/*
 * Enables or disables the footer's go-to-top button from battle power changes and handles taps on
 * it. Initialize subscribes BattlePowerTick to the model's BattlePowerTick event. Setup is called
 * before each showing: it stores the tap callback and resets the last seen value. A tap runs the
 * callback, and only a true result asks the shared RmcUIController to hide the advance UI.
 */
using UnityEngine;
using Landetix.Model;
using Landetix.Model.RankMatch;

namespace Landetix.GameComponent.RankMatch
{
    /// <summary>
    /// RankMatchシーンのフッターにある進行状態のボタン群を制御します。
    /// </summary>
    public class RmcFooterAdvanceController : GameBehaviour
    {
        [SerializeField]
        private UIButton goToTopButton = null;

        // 「先頭に戻る」ボタンがタップされたときの処理
        // true が返されると、ボタンを非表示にします。
        private System.Func<bool> onTapGoToTopButton = null;

        /// <summary>
        /// Last battle power value applied to the button. Setup sets it to -1 so that the first
        /// tick after Setup is not skipped as unchanged.
        /// </summary>
        private int lastCheckedBattlePowerValue = 0;

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        /// <param name="battlePowerModel">BattlePowerModel</param>
        public void Initialize(RmcBattlePowerModel battlePowerModel)
        {
            battlePowerModel.BattlePowerTick += BattlePowerTick;
        }

        /// <summary>
        /// UIを表示する前に、Controller を初期化します。
        /// </summary>
        /// <param name="onTapGoToTopButton">「先頭に戻る」ボタンがタップされたときの処理</param>
        public void Setup(System.Func<bool> onTapGoToTopButton)
        {
            lastCheckedBattlePowerValue = -1;
            this.onTapGoToTopButton = onTapGoToTopButton;
        }

        /// <summary>
        /// 「先頭に戻る」ボタンがタップされたときに呼ばれます。
        /// </summary>
        public void OnTapGoToTopButton()
        {
            if (onTapGoToTopButton == null)
            {
                return;
            }

            // A false result leaves the buttons as they are.
            bool success = onTapGoToTopButton.Invoke();
            if (success == false)
            {
                return;
            }

            // The advance UI is hidden only when RmcUIController reports that it exists, so a
            // successful tap without it does nothing more.
            if (RmcUIController.Instance.IsUIAdvanceCtrlInstantiated)
            {
                RmcUIController.Instance.UIAdvanceCtrl.HideButtonsAndDisableTick();
            }
        }

        // バトルパワーが変更されたら呼びだされます
        public void BattlePowerTick(BattlePower battlePower)
        {
            var value = battlePower.Value;

            // Repeated ticks with the same power do not touch the button again.
            if (lastCheckedBattlePowerValue == value)
            {
                return;
            }

            // A value equal to RmcParams.BattlePowerToGoNewRound already enables the button, and
            // one less disables it.
            goToTopButton.isEnabled = value >= RmcParams.BattlePowerToGoNewRound;
            lastCheckedBattlePowerValue = value;
        }
    }
}
