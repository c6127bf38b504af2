/*
 * Coroutine for leaving opponent selection once an opponent is decided. Initialize caches the
 * child controllers and must run before Execute. Execute holds a touch guard from start to end. It
 * blocks the back button, hides the footer, freezes the count label and plays the enemy-decide
 * transition, then waits until both the transition and the label stop report completion.
 * Afterwards it clears the user unit icon, the leftover opponent icons and the decide button, and
 * deactivates the flag field, layout collection and footer objects.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Pvp.Model;
using Landetix.GameComponent.Pvp.UI;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpLeaveOpponentSelectionHandler : GameBehaviour, IPvpLeaveOpponentSelectionHandler
    {
        private PvpOpponentSelectionHeaderController opponentSelectionHeaderController;
        private PvpOpponentSelectionFooterController opponentSelectionFooterController;
        private PvpFlagFieldWidgetController flagFieldWidgetController;
        private PvpFlagFieldRootController flagFieldRootController;
        private PvpUserUnitIconController userUnitIconController;
        private PvpOpponentLayoutPatternCollectionController opponentLayoutPatternCollectionController;
        private PvpDecideOpponentButtonController decideOpponentButtonController;
        private PvpSelectedOpponentController selectedOpponentController;
        private PvpEventTopTransition eventTopTransition;
        private readonly string touchGuardKey = "PvpLeaveOpponentSelectionHandler.Execute";

        public void Initialize()
        {
            opponentSelectionHeaderController = GetComponentInChildren<PvpOpponentSelectionHeaderController>();
            opponentSelectionFooterController = GetComponentInChildren(typeof(PvpOpponentSelectionFooterController)) as PvpOpponentSelectionFooterController;
            flagFieldWidgetController = GetComponentInChildren(typeof(PvpFlagFieldWidgetController)) as PvpFlagFieldWidgetController;
            flagFieldRootController = GetComponentInChildren(typeof(PvpFlagFieldRootController)) as PvpFlagFieldRootController;
            userUnitIconController = GetComponentInChildren(typeof(PvpUserUnitIconController)) as PvpUserUnitIconController;
            opponentLayoutPatternCollectionController = GetComponentInChildren(typeof(PvpOpponentLayoutPatternCollectionController)) as PvpOpponentLayoutPatternCollectionController;
            decideOpponentButtonController = GetComponentInChildren(typeof(PvpDecideOpponentButtonController)) as PvpDecideOpponentButtonController;
            selectedOpponentController = GetComponentInChildren(typeof(PvpSelectedOpponentController)) as PvpSelectedOpponentController;
            eventTopTransition = GetComponentInChildren<PvpEventTopTransition>();
        }

        /// <summary>
        /// 対戦相手選択画面から離れる場合の処理を実装したコルーチン。
        /// </summary>
        public IEnumerator Execute()
        {
            TouchGuardManager.Guard(touchGuardKey);

            // Backボタンを無反応にする
            // フッターを隠す
            opponentSelectionFooterController.EnableBack = false;
            HudManager.HideFooter();

            // ゲージが伸びるアニメーションを止めてゲージを現在の値で固定
			opponentSelectionHeaderController.IsSwitchingCountLabelStartable = false;
            bool stoppingSwitchingCountLabel = true;
            opponentSelectionHeaderController.StopSwitchingCountLabel(()=>{stoppingSwitchingCountLabel = false;});

            // スキルMAXのフラッシュエフェクトを非表示
            selectedOpponentController.HideSkillGaugeMaxEffect();

            // 遷移のTweenを再生して終わるまで待つ
            bool waitingTransition = true;
            // Of the three callbacks, the first plays the unit icon's sound and the second plays
            // the battle start sound; only the third ends the wait.
            eventTopTransition.EventTopEnemyDecide(() => 
            {
                userUnitIconController.PlaySE();
            },
            () => 
            {
                Landetix.GameComponent.Common.Sound.DeALAudio.Instance.Play("WarField3DSE", "BattleStartAnimation");
            }, 
            () => 
            {
                waitingTransition = false;
            });
            // Both completions are needed, in either order. If one never arrives, the loop never
            // ends and the guard stays on.
            while (waitingTransition || stoppingSwitchingCountLabel)
            {
                yield return null;
            }

            // ユーザのユニット画像の後始末
            userUnitIconController.Inactivate();
            
            // 相手で選択したアイコンが残っていたら削除する
            opponentLayoutPatternCollectionController.InactivateOpponentLayoutPatterns();
            
            // 対戦相手決定ボタンを「選択完了」状態にしてからDecideの処理を終える（処理中は触れないようにする）
            decideOpponentButtonController.FinishDecision();
            decideOpponentButtonController.Visible = false;

            // ゲームオブジェクトを非アクティブ化
            flagFieldRootController.Active = false;
            // Active on PvpFlagFieldWidgetController calls SetActive(false) on its GameObject
            // rather than only hiding it by alpha.
            flagFieldWidgetController.Active = false;
            opponentLayoutPatternCollectionController.Active = false;
            opponentSelectionFooterController.Active = false;

            // Released only after every object is deactivated, so the guard covers the whole
            // teardown.
            TouchGuardManager.Unguard(touchGuardKey);

            yield break;
        }
    }
}
