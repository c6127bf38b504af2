/*
 * Prepares each turn as the "pre_deploy" state, then moves to "check_helper". On entry it decides
 * whether to initialize a turn and deploy the enemy. This is skipped only when a battle that is
 * not another-player type arrives from "opening", because that phase already did both. Entry also
 * undeploys characters from every side A squad, and from side B squads in another-player battles,
 * and may start the abnormal-damage tutorial. The coroutine waits for that tutorial, shows cured
 * abnormal states, plays turn-start traits and deploys the enemy when needed.
 * ProcessTurnStartTrait is static and is also called by the opening phase with that phase's own
 * trait list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Landetix.Model.Battle;
using Landetix.Dao.MasterData;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.GameComponent.Tutorial;
using TeldaRel.Localize;
using TeldaRel.Transaction;

namespace Landetix.GameComponent.Battle
{
	public class BattlePhasePreDeployUnit : BattlePhase
	{
		/// <summary>
		/// Recomputed on every entry, and read by both OnBeginState and the coroutine.
		/// </summary>
		private bool isDeployEnemey = true;
		/// <summary>
		/// Set while the abnormal-damage tutorial runs; the tutorial's completion callback clears
		/// it, and the coroutine polls it before doing anything else.
		/// </summary>
		private bool isShowingTutorial = false;
		/// <summary>
		/// Assigned only on entries where isDeployEnemey is true; the coroutine always passes it to
		/// ProcessTurnStartTrait.
		/// </summary>
		List<TurnStartTraitRecovery> triggredLogParameters = null;

		public BattlePhasePreDeployUnit() : base()
		{
			this.stateName = "pre_deploy";
		}

		protected override bool IsSkippableState()
		{
			return true;
		}

		protected override bool IsBackkeyAcceptable()
		{
			return true;
		}

		protected override void OnBeginState(string previousPhase)
		{
			// A single-player battle entered from "opening" gets false. The same battle entered
			// from any other state gets true, and so does any another-player battle.
			if (BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.IsAnotherPlayerBattleType)
			{
				this.isDeployEnemey = true;
			}
			else if (this.StateMachine.PreviousState.StateName != "opening")
			{
				this.isDeployEnemey = true;
			}
			else
			{
				this.isDeployEnemey = false;
			}

			// Drops the previous turn's squad action list before the new turn.
			BattleSceneSingletonBase<BattleGameInfo>.Instance.squadActionList = null;

			foreach (var damagedSquad in BattleSceneSingletonBase<BattleGameInfo>.Instance.FriendUnit.Squads)
			{
				BattlePhaseCommand.UndepolyBattleCharaFromSquad(damagedSquad.SquadIndex, Side.A);
			}

			if (BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.IsAnotherPlayerBattleType)
			{
				foreach (var damagedSquad in BattleSceneSingletonBase<BattleGameInfo>.Instance.EnemyUnit.Squads)
				{
					BattlePhaseCommand.UndepolyBattleCharaFromSquad(damagedSquad.SquadIndex, Side.B);
				}
			}

			if (this.isDeployEnemey)
			{
				this.triggredLogParameters = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.Operator.InitializeOneTurn();
			}

			// When side A received an abnormal state, marks the tutorial as showing and lets the
			// tutorial flow clear the flag once it has run.
			if (BattleSceneSingletonBase<BattleGameInfo>.Instance.isAddedAbnormalStateToSideA)
			{
				this.isShowingTutorial = true;
				BattleTutorialUtil.PrepareFirstTime(TutorialID.FirstGotAbnormalDamage);
				BattleTutorialUtil.TryProgress(TutorialFlowTrigger.FirstGotAbnormalDamageHeavyEnough, delegate
				{
					this.isShowingTutorial = false;
				});
			}
		}

		protected override void OnEndState(string nextPhase)
		{
		}

		protected override IEnumerator Coroutine()
		{
			while (this.isShowingTutorial)
			{
				yield return null;
			}

			List<BattleCharaStatusBase> statusBaseList = BattleSceneSingletonBase<BattleHUD>.Instance.GetAllStatusBase();

			yield return StartCoroutine(ProcessCuredAbnormalState(statusBaseList));
			yield return StartCoroutine(ProcessTurnStartTrait(triggredLogParameters));

			if (this.isDeployEnemey)
			{
				// 1ターン目の敵の配置タイミングは攻撃レート確認が済んだ後
				if (BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.TurnCount > 0U && BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.IsAnotherPlayerBattleType)
				{
					// From the second turn on (TurnCount above 0) in another-player battles, waits
					// one second before the enemy is deployed.
					yield return BattleTapSpeedupUtil.WaitTime(1F);
				}

				yield return StartCoroutine(BattlePhaseCommand.DeployEnemey(null, 0.2F));
			}

			yield return SwitchPhaseRoutine("check_helper");
		}

		/// <summary>
		/// Logs every character in both units' cured-abnormal-state lists, then clears the abnormal
		/// icons on each panel with a nonzero tolerance effect ID. It runs every turn, even with
		/// nothing cured, so it always costs its two 0.1 s waits. Log speed-up ends set to true.
		/// </summary>
		private IEnumerator ProcessCuredAbnormalState(List<BattleCharaStatusBase> statusBaseList)
		{
			List<IBattleChara> curedCharaList = BattleSceneSingletonBase<BattleGameInfo>.Instance.FriendUnit.GetCuredAbnormalStateCharaList();
			if (BattleSceneSingletonBase<BattleGameInfo>.Instance.EnemyUnit != null)
			{
				curedCharaList.AddRange(BattleSceneSingletonBase<BattleGameInfo>.Instance.EnemyUnit.GetCuredAbnormalStateCharaList());
			}

			var logWindow = BattleSceneSingletonBase<BattleHUD>.Instance.MainHudPanel.LogWindow;

			logWindow.EnableSpeedUp = false;

			CharacterTypeCureInfo characterTypeCureInfo;
			for (int i = 0; i < curedCharaList.Count; i++)
			{
				characterTypeCureInfo = curedCharaList[i].CharacterTypeCureInfoThisTurn;
				logWindow.ShowPassiveSkillAction(curedCharaList[i], characterTypeCureInfo.CureEffectID);
			}

			yield return WaitIfNotScreenIsTapped(0.1F);

			List<BattleCharaStatusBase> responsiveStatusBase = statusBaseList.FindAll(delegate (BattleCharaStatusBase x)
			{
				return x.GetBattleChara().CharacterTypeCureInfoThisTurn.AbnormalStateToleranceEffectID != 0;
			});

			foreach (BattleCharaStatusBase statusBase in responsiveStatusBase)
			{
				// The model cleared every abnormal state of this chara, so its panel drops them all.
				statusBase.ClearAbnormalIconAll();
			}

			yield return WaitIfNotScreenIsTapped(0.1F);
			logWindow.EnableSpeedUp = true;
		}

		/// <summary>
		/// Returns true when at least one entry has a living invoking character with one or more
		/// trait parameters. A null or empty list gives false.
		/// </summary>
		private static bool IsThereAnyTurnStartTrat(List<TurnStartTraitRecovery> turnStartTraits)
		{
			var isTraitInvoked = false;
			if (turnStartTraits != null)
			{
				foreach (var triggredLogParameter in turnStartTraits)
				{
					if (triggredLogParameter.InvokedTraitLog.invokeChara != null && triggredLogParameter.InvokedTraitLog.invokeChara.IsAlive() && triggredLogParameter.InvokedTraitLog.traitParams.Count > 0)
					{
						isTraitInvoked = true;
						break;
					}
				}
			}

			return isTraitInvoked;
		}

		/// <summary>
		/// The check gates the whole block, and once it passes every entry is processed. Each entry
		/// applies its recovered life to the invoker's squad, shows the trait log and effect, and
		/// queues a curing parameter. After 0.5 s the invokers' panels refresh their effects, and
		/// the gauge listener receives all parameters and cures the full panel list.
		/// </summary>
		public static IEnumerator ProcessTurnStartTrait(List<TurnStartTraitRecovery> turnStartTraits)
		{
			// <ターン始まり時のトレイト発動演出>
			// エフェクト位置は1部隊目の中心位置
			// 全てまとめて演出を始める
			// 演出が完了したら、HPの回復処理をする
			// 回復処理はHPゲージを減らす
			// HPゲージのはね返りは回復なので白い文字でSEも回復SEを使う
			var curingParameters = new List<HPGaugeRecoveryHitHandler.CuringParameter>();
			List<BattleCharaStatusBase> statusBaseList = BattleSceneSingletonBase<BattleHUD>.Instance.GetAllStatusBase();

			if (IsThereAnyTurnStartTrat(turnStartTraits))
			{
				// After any entry this becomes 0.2 s, which is the final wait after curing.
				float waitTime = 0F;
				foreach (var triggredLogParameter in turnStartTraits)
				{
					var unit = triggredLogParameter.InvokedTraitLog.invokeChara.GetSide() == Side.A ? BattleSceneSingletonBase<BattleGameInfo>.Instance.FriendUnit : BattleSceneSingletonBase<BattleGameInfo>.Instance.EnemyUnit;
					var squad = unit.SquadOfIndex(triggredLogParameter.InvokedTraitLog.invokeChara.GetPositionIndex());
					var damageInfo = new BattleDamageInfo();
					damageInfo.DamageAmount = -triggredLogParameter.AutoCuredLifeAmount; // 回復なので反転する
					damageInfo.TargetSquad = squad;
					damageInfo.damageType = DamageType.ReoverHp;

					squad.TakeDamageImmediatly(damageInfo);
					Debug.Log(String.Format("ターン始まり時のトレイト発動演出 invokeChara:{0} traitparams:{1}", triggredLogParameter.InvokedTraitLog.invokeChara.GetName(), string.Join("", triggredLogParameter.InvokedTraitLog.traitParams.Select(p => p.ToString()).ToArray())));

					// トレイト発動エフェクト発動
					BattleSceneSingletonBase<BattleHUD>.Instance.ShowTraitLogAndEffect(triggredLogParameter.InvokedTraitLog);

					var curingParameter = new HPGaugeRecoveryHitHandler.CuringParameter();
					curingParameter.SetValue(triggredLogParameter.InvokedTraitLog.invokeChara, triggredLogParameter.AutoCuredLifeAmount, triggredLogParameter.InvokedTraitLog);
					curingParameters.Add(curingParameter);
					waitTime = 0.2F;
				}

				yield return new WaitForSeconds(0.5F);

				// 治療
				foreach (var triggredLogParameter in turnStartTraits)
				{
					var invokedCharaStatusBase = statusBaseList.Find(delegate (BattleCharaStatusBase x)
					{
						return x.GetBattleChara().GetId() == triggredLogParameter.InvokedTraitLog.invokeChara.GetId();
					});
					if (invokedCharaStatusBase != null)
					{
						invokedCharaStatusBase.UpdateAbnormalAndBufEffectAll();
					}
				}

				// The curing parameters must be set on the gauge listener before Cure is called
				// with the panel list.
				BattleSceneSingletonBase<BattleEventHandler>.Instance.GetGageHitListener().SetCuringParameter(curingParameters);
				BattleSceneSingletonBase<BattleEventHandler>.Instance.GetGageHitListener().Cure(statusBaseList);
				yield return BattleTapSpeedupUtil.WaitTime(waitTime);
			}
		}
	}
}
