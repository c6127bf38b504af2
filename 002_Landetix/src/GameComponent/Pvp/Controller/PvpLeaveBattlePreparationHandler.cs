/*
 * Coroutine for leaving battle preparation once an opponent is chosen. Initialize caches the child
 * controllers and must run before Execute, whose steps all use them. Execute holds a touch guard
 * throughout. It stops the background's battle power updates, hides the battle power panel,
 * freezes the count label, hides the skill effect and plays the top-out transition. It then waits
 * until both the transition and the label stop report completion. Only after that does it finish
 * the back button, deactivate the preparation objects and release the guard.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Pvp.Model;
using Landetix.GameComponent.Pvp.UI;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpLeaveBattlePreparationHandler : GameBehaviour, IPvpLeaveBattlePreparationHandler
    {
        private PvpOpponentSelectionHeaderController opponentSelectionHeaderController;
        private PvpSelectedOpponentController selectedOpponentController;
        private PvpBattlePreparationBackgroundController battlePreparationBackgroundController;
        private PvpBattlePreparationBattlePowerController battlePreparationBattlePowerController;
        private PvpBattlePreparationFooterController battlePreparationFooterController;
        private PvpUserUnitController userUnitController;
        private PvpBackToOpponentSelectionButtonController backToOpponentSelectionButtonController;
        private PvpEventTopTransition eventTopTransition;
        private readonly string touchGuardKey = "PvpLeaveBattlePreparationHandler.Execute";

        public void Initialize()
        {
            opponentSelectionHeaderController = GetComponentInChildren<PvpOpponentSelectionHeaderController>();
            selectedOpponentController = GetComponentInChildren(typeof(PvpSelectedOpponentController)) as PvpSelectedOpponentController;
            battlePreparationBackgroundController = GetComponentInChildren(typeof(PvpBattlePreparationBackgroundController)) as PvpBattlePreparationBackgroundController;
            battlePreparationBattlePowerController = GetComponentInChildren<PvpBattlePreparationBattlePowerController>();
            battlePreparationFooterController = GetComponentInChildren(typeof(PvpBattlePreparationFooterController)) as PvpBattlePreparationFooterController;
            userUnitController = GetComponentInChildren(typeof(PvpUserUnitController)) as PvpUserUnitController;
            backToOpponentSelectionButtonController = GetComponentInChildren(typeof( PvpBackToOpponentSelectionButtonController)) as PvpBackToOpponentSelectionButtonController;
            eventTopTransition = GetComponentInChildren<PvpEventTopTransition>();
        }

        /// <summary>
        /// 対戦に出る相手を決め、対戦画面に遷移する場合の処理を実装したコルーチン。
        /// </summary>
        public IEnumerator Execute( IPvpOpponent selectedOpponent )
        {
            TouchGuardManager.Guard(touchGuardKey);

            battlePreparationBackgroundController.StopUpdatingBattlePower();
            battlePreparationBattlePowerController.Hide();

            // ゲージが伸びるアニメーションを止めてゲージを現在の値で固定
			opponentSelectionHeaderController.IsSwitchingCountLabelStartable = false;
            bool stoppingSwitchingCountLabel = true;
            opponentSelectionHeaderController.StopSwitchingCountLabel(()=>{stoppingSwitchingCountLabel = false;});

            // スキルMAXのフラッシュエフェクトを非表示
            selectedOpponentController.HideSkillGaugeMaxEffect();
            bool waitingTransition = true;
            eventTopTransition.BattlePreparaitonTopOut(true, () => { waitingTransition = false; });

            // Both callbacks must fire, in either order. If one never fires, the loop never ends
            // and the touch guard is never released.
            while ( waitingTransition || stoppingSwitchingCountLabel )
            {
                yield return null;
            }

			// Runs only after the transition and the label stop have both finished.
			backToOpponentSelectionButtonController.FinishBack();

            // オブジェクトを非アクティブ化
            selectedOpponentController.Active = false;
            userUnitController.Active = false;
            battlePreparationBackgroundController.Active = false;
            battlePreparationFooterController.Active = false;

            // Released last, so the guard covers every deactivation above.
            TouchGuardManager.Unguard(touchGuardKey);

            yield break;
        }
    }
}
