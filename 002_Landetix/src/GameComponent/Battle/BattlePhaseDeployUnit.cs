/*
 * Runs the deploy phase, where the player or auto mode picks characters for Side A's squads. The
 * turn is then resolved and control passes to "fight". OnBeginState wires the squad
 * deploy/undeploy events and the auto-mode toggles, resets per-turn flags, and defers the rest of
 * the setup to OnBeginStateEnd until the tutorial callback for OnStartBattleSkill fires. Coroutine
 * polls until the battle reports a specified attack order, then stops the position indicator and
 * detaches the auto-mode hooks. It converts the actions from ProcessOneTurn into squad actions
 * stored on BattleGameInfo and switches phase. OnEndState removes the squad event handlers and
 * hides the enemy rear squads.
 */
namespace Landetix.GameComponent.Battle {
    using TeldaRel;
    using TeldaRel.DeAL;
    using static Landetix.Dao.MasterData.TutorialProcess;
    using Landetix.GameComponent.Common;
    using Landetix.GameComponent.Common.Sound;
    using Landetix.GameComponent.Common.UI;
    using Landetix.Model.Battle;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class BattlePhaseDeployUnit : BattlePhase {
        private BattleDeployPosTargetIndicator posTargetIndicator;

        public BattlePhaseDeployUnit() {
            this.stateName = "deploy";
        }

        protected override bool IsSkippableState() {
            return true;
        }

        protected override bool IsBackkeyAcceptable() {
            return true;
        }

        protected override void OnBeginState(string previousPhase) {
            // Static method groups are subscribed, so the matching -= in OnEndState builds an
            // equal delegate and removes them.
            BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadDeployListener += new Action<BattlePhaseCommand.SelectParam>(BattlePhaseCommand.DeployBattleCharaToSquad);
            BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadUndeployListener += new Action<int, Side>(BattlePhaseCommand.UndepolyBattleCharaFromSquad);
            // These handlers are detached in Coroutine once the attack order is fixed, not in
            // OnEndState.
            BattleSceneSingletonBase<BattleHUD>.Instance.GetAutoModeUI().StartAutoMode += new Action(this.StartAutoModeSelect);
            BattleSceneSingletonBase<BattleHUD>.Instance.GetAutoModeUI().StopAutoMode += new Action(this.StopAutoModeSelect);
            BattleSceneSingletonBase<BattleHUD>.Instance.GetAutoModeUI().EnableInput = true;
            // Per-turn flags are reset each time deployment begins. isAutoModeFight is set for
            // real in Coroutine.
            BattleSceneSingletonBase<BattleGameInfo>.Instance.isAutoModeFight = false;
            BattleSceneSingletonBase<BattleGameInfo>.Instance.isAddedAbnormalStateToSideA = false;
            BattleSceneSingletonBase<BattleHUD>.Instance.CharaStatus.UpdateTargetAttirbuteMatch();
            BattleSceneSingletonBase<BattleHUD>.Instance.CharaStatus.SetEnableTargetMark(true);
            BattleSceneSingletonBase<BattleHUD>.Instance.CharaStatus.UpdateEnemeyTargetMark();
            // The rest of the setup runs only when TryProgress invokes this callback.
            BattleTutorialUtil.TryProgress(TutorialFlowTrigger.OnStartBattleSkill, delegate {
                this.OnBeginStateEnd();
            });
        }

        private void OnBeginStateEnd() {
            if (!BattleSceneSingletonBase<BattleGameInfo>.Instance.IsFirstTutorialBattle && !BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.IsAutoMode) {
                BattleSceneSingletonBase<BattleHUD>.Instance.CharaStatus.ShowSkillGuideOnce();
            }
            BattleSceneSingletonBase<BattleHUD>.Instance.CharaStatus.SetSelectable(true, Side.A);
            BattleSceneSingletonBase<BattleHUD>.Instance.CharaStatus.OpenAbnormalAndBufIcons();
            Action<PlayCompletedAudioNotice> finishAction = null;
            Singleton<DeALAudio>.Instance.Play("Common3DSE", "Drum2", finishAction);
            // In auto mode, selection starts immediately. Otherwise, the auto-mode UI is shown
            // with both arguments false.
            if (BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.IsAutoMode) {
                this.StartAutoModeSelect();
            } else {
                BattleSceneSingletonBase<BattleHUD>.Instance.GetAutoModeUI().ShowAutoModeUI(false, false);
            }
            // A fresh indicator is created on each entry. Coroutine sets Stop and drops the
            // reference once the attack order is specified.
            this.posTargetIndicator = new BattleDeployPosTargetIndicator();
            base.StartCoroutine(this.posTargetIndicator.UpdateIndicator());
        }

        protected override void OnEndState(string nextPhase) {
            BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadDeployListener -= new Action<BattlePhaseCommand.SelectParam>(BattlePhaseCommand.DeployBattleCharaToSquad);
            BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadUndeployListener -= new Action<int, Side>(BattlePhaseCommand.UndepolyBattleCharaFromSquad);
            List<BattleSquad> squadRears = BattleSceneSingletonBase<BattleGameInfo>.Instance.EnemyUnit.GetSquadRears();
            foreach (BattleSquad squad in squadRears) {
                squad.Hide(0.2f, true);
            }
            BattleSceneSingletonBase<BattleHUD>.Instance.CharaStatus.SetEnableTargetMark(false);
            if (BattleSceneSingletonBase<BattleHUD>.Instance.IsSimpleCharaDetailWindowOpen) {
                BattleSceneSingletonBase<BattleHUD>.Instance.CloseSimpleCharaDetailWindow();
            }
            BattleTutorialUtil.TryProgress(TutorialFlowTrigger.OnEndBattleSkill, null);
        }

        protected override IEnumerator Coroutine() {
            // Polls once per frame until the battle model reports a complete attack order.
            while (!BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.IsSpecifiedAttackOrder()) {
                yield return null;
            }
            if (this.posTargetIndicator != null) {
                this.posTargetIndicator.Stop = true;
                this.posTargetIndicator = null;
            }
            // Records whether this turn is fought in auto mode, before the auto-mode hooks are
            // removed.
            BattleSceneSingletonBase<BattleGameInfo>.Instance.isAutoModeFight = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.IsAutoMode;
            BattleSceneSingletonBase<BattleHUD>.Instance.CharaStatus.SetSelectable(false);
            BattleSceneSingletonBase<BattleHUD>.Instance.CharaStatus.PreProcessOneTurn();
            BattleSceneSingletonBase<BattleHUD>.Instance.MainHudPanel.LogWindow.EnableSpeedUp = false;
            yield return null;
            SceneStateMachine.EnableTapSpeedUp = true;
            BattleSceneSingletonBase<BattleHUD>.Instance.GetAutoModeUI().StartAutoMode -= new Action(this.StartAutoModeSelect);
            BattleSceneSingletonBase<BattleHUD>.Instance.GetAutoModeUI().StopAutoMode -= new Action(this.StopAutoModeSelect);
            // Stops any auto-selection coroutine still running, since nothing will restart it once
            // the handlers are detached.
            this.StopAutoModeSelect();
            List<SquadActionBase> squadActionList = new List<SquadActionBase>();
            // Each action from the turn becomes one squad action, kept in order and handed to the
            // fight phase through squadActionList.
            foreach (BattleAction action in BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.Operator.ProcessOneTurn()) {
                squadActionList.Add(new SquadActionBuilder(action).CreateSquadAction());
            }
            BattleSceneSingletonBase<BattleGameInfo>.Instance.squadActionList = squadActionList;
            yield return this.SwitchPhaseRoutine("fight");
        }

        private void StartAutoModeSelect() {
            // Started by name so StopAutoModeSelect can stop it by the same string. In Unity,
            // StopCoroutine(string) stops only coroutines started with the string overload.
            base.StartCoroutine("AutoModeSelectInternal");
        }

        private void StopAutoModeSelect() {
            base.StopCoroutine("AutoModeSelectInternal");
        }

        /// <summary>
        /// Works through the deploy results one at a time. It reads Side A's current push position,
        /// picks the result for that position, selects its character (with or without skill), waits
        /// 0.2 seconds and removes that result. It stops when the results run out, auto mode is
        /// off, the position is negative, or no result or character matches (which is logged).
        /// </summary>
        private IEnumerator AutoModeSelectInternal() {
            IBattle battle = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle;
            BattleAutoModeDeployer battleAutoModeDeployer = BattleSceneSingletonBase<BattleGameInfo>.Instance.autoModeDeployer;
            List<BattleAutoModeDeployer.DeployResult> deployResults = battleAutoModeDeployer.GetDeployResult(battle);
            while (deployResults.Count > 0) {
                if (!battle.IsAutoMode) {
                    yield break;
                }
                int currentPushPos = BattleSceneSingletonBase<BattleHUD>.Instance.CharaStatus.GetCurrentPushPositionIndex(Side.A);
                if (currentPushPos < 0) {
                    yield break;
                }
                BattleAutoModeDeployer.DeployResult deployResult = deployResults.Find(x => x.posIdx == currentPushPos);
                if ((deployResult == null) || (deployResult.chara == null)) {
                    global::Debug.LogError("auto mode select error. currentPushPos [" + currentPushPos + "], chara is not found");
                    yield break;
                }
                BattleSceneSingletonBase<BattleHUD>.Instance.CharaStatus.OnCharaSelect(Side.A, deployResult.chara.GetId(), deployResult.isUseSkill);
                yield return BattleTapSpeedupUtil.WaitTimeDouble(0.2f);
                deployResults.Remove(deployResult);
            }
        }
    }
}
