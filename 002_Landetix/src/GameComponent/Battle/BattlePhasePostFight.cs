/*
 * Plays end-of-turn effects as the "post_fight" state, then moves to "phase_trait". Both units'
 * cure-over-time characters are logged first. Each qualifying status panel then plays a heal,
 * either on its front squad or, when no front squad is found, on the panel itself.
 * Damage-over-time characters follow the same log-then-animate pattern, with one hit every
 * damageOverTimeInterval seconds. Leaving the state finalizes the turn in the model,
 * post-processes the status panels and detaches BattlePhaseCommand's squad damage and destruction
 * handlers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model.Battle;
using Landetix.Dao.MasterData;

namespace Landetix.GameComponent.Battle
{
	public class BattlePhasePostFight : BattlePhase
	{
		/// <summary>
		/// Sets the pause after each damage-over-time hit; three damaged front squads take about 3
		/// × 0.35 = 1.05 s.
		/// </summary>
		private const float damageOverTimeInterval = 0.35F;

		public BattlePhasePostFight() : base()
		{
			this.stateName = "post_fight";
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
			BattleSceneSingletonBase<BattleHUD>.Instance.MainHudPanel.LogWindow.EnableSpeedUp = true;
			// Turns off the state machine's tap speed-up and leaves log speed-up on. The cure and
			// damage blocks below switch log speed-up off for their own duration.
			SceneStateMachine.EnableTapSpeedUp = false;
		}

		protected override void OnEndState(string nextPhase)
		{
			// Runs when the phase is left, after the coroutine has read this turn's cure and
			// damage-over-time data from the characters.
			BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.Operator.FinalizeOneTurn();
			BattleSceneSingletonBase<BattleHUD>.Instance.CharaStatus.PostProcessOneTurn();

			// Detaches with -=, which only has an effect if these same BattlePhaseCommand methods
			// were attached to the events.
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadTakenDamageListener -= BattlePhaseCommand.OnSquadTakenDamage;
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadCompletelyDestroyedListener -= BattlePhaseCommand.OnSquadCompletelyDestroyed;
		}

		protected override IEnumerator Coroutine()
		{
			Debug.Log("BattlePhasePostFight.Coroutine");

			BattleUnit masterSideUnit = BattleSceneSingletonBase<BattleGameInfo>.Instance.FriendUnit;
			BattleUnit slaveSideUnit = BattleSceneSingletonBase<BattleGameInfo>.Instance.EnemyUnit;

			List<BattleCharaStatusBase> allBattleCharaStatusBase = BattleSceneSingletonBase<BattleHUD>.Instance.CharaStatus.GetAllStatusBase();

			// Extends the side A list in place with the enemy's list. The enemy unit may be null,
			// and then only side A characters are handled.
			List<IBattleChara> healedCharaList = masterSideUnit.GetCureHpCharaList();
			if (slaveSideUnit != null)
			{
				healedCharaList.AddRange(slaveSideUnit.GetCureHpCharaList());
			}

			if (IsThereAnyCureHpChara(healedCharaList))
			{
				// Animates only panels whose character has a nonzero cure effect ID and a positive
				// cure amount. The log loop below still lists every entry of healedCharaList.
				List<BattleCharaStatusBase> cureResponsiveStatusBase = allBattleCharaStatusBase.FindAll(delegate (BattleCharaStatusBase x)
				{
					return x.GetBattleChara().CharacterTypeCureInfoThisTurn.CureEffectID != 0 && x.GetBattleChara().CharacterTypeCureInfoThisTurn.CureAmount > 0;
				});

				BattleLogWindow logWindow = BattleSceneSingletonBase<BattleHUD>.Instance.MainHudPanel.LogWindow;
				logWindow.EnableSpeedUp = false;

				CharacterTypeCureInfo characterTypeCureInfo;
				for (int i = 0; i < healedCharaList.Count; i++)
				{
					characterTypeCureInfo = healedCharaList[i].CharacterTypeCureInfoThisTurn;
					// Logs the cure amount negated, so a cure of 120 appears as -120.
					logWindow.ShowPassiveSkillAction(healedCharaList[i], characterTypeCureInfo.CureEffectID, -characterTypeCureInfo.CureAmount);
				}

				yield return WaitIfNotScreenIsTapped(0.1F);

				foreach (BattleCharaStatusBase battleCharaStatusBase in cureResponsiveStatusBase)
				{
					// Plays the heals one at a time, each waiting for its squad to be idle and
					// then for its own delay.
					yield return this.PlayCureHpEffect(battleCharaStatusBase.GetBattleChara());
				}

				yield return BattleSoundUtil.WaitSE();
				logWindow.QuickScroll();
				logWindow.FinishPassiveSkillAction();
				// Waits each frame until the log window's passive-skill movie is over, then
				// refreshes the speed-up state.
				while (logWindow.IsPassiveSkillMovieProgress)
				{
					yield return null;
				}

				logWindow.RefreshSpeedUp();
			}

			List<IBattleChara> damagedCharaList = masterSideUnit.GetDamagedOverTimeCharaList();
			if (slaveSideUnit != null)
			{
				damagedCharaList.AddRange(slaveSideUnit.GetDamagedOverTimeCharaList());
			}

			if (IsThereAnyDamagedOverTimeChara(damagedCharaList))
			{
				BattleSceneSingletonBase<BattleHUD>.Instance.MainHudPanel.LogWindow.EnableSpeedUp = false;
				foreach (IBattleChara chara in damagedCharaList)
				{
					// Logs the damage amount without negating it, unlike the cure log above.
					BattleSceneSingletonBase<BattleHUD>.Instance.MainHudPanel.LogWindow.ShowPassiveSkillAction(chara, 7, chara.DamageOverTimeThisTurn.DamageAmount);
				}

				yield return WaitIfNotScreenIsTapped(0.1F);

				// Selects panels by DamageOverTimeThisTurn being set; the loop clears that value
				// on each character it animates.
				List<BattleCharaStatusBase> responsiveStatusBase = allBattleCharaStatusBase.FindAll(delegate (BattleCharaStatusBase x)
				{
					return x.GetBattleChara().DamageOverTimeThisTurn != null;
				});

				foreach (BattleCharaStatusBase battleCharaStatusBase in responsiveStatusBase)
				{
					IBattleChara battleChara = battleCharaStatusBase.GetBattleChara();

					// Skips characters of a missing enemy unit, an absent squad or a rear squad
					// before the clear, so their DamageOverTimeThisTurn stays set.
					BattleUnit targetUnit = battleChara.GetSide() == Side.A ? masterSideUnit : slaveSideUnit;
					if (targetUnit == null)
					{
						continue;
					}

					BattleSquad targetSquad = targetUnit.SquadOfIndex(battleChara.GetPositionIndex());
					if (targetSquad == null || targetSquad.Rear)
					{
						continue;
					}

					BattleDamageInfo damageInfo = new BattleDamageInfo();
					damageInfo.DamageAmount = battleChara.DamageOverTimeThisTurn.DamageAmount;
					damageInfo.SetOriginalInfoForDOT(2);
					damageInfo.TargetSquad = targetSquad;

					// 固有スキル空打ち演出関連の設定
					damageInfo.IsDamageOverTimeSideEffectSkill = true;
					damageInfo.HitEffectParam.IsDisableNormalHitEffect = true;		// 固有スキル側のエフェクトを使用
					damageInfo.HitEffectParam.AddHitEffectName = string.Empty;		// 攻撃者側のSPエフェクトは無し
					damageInfo.HitEffectParam.IsShowDamageTakeEffect = false;		// ダメージを受けた時のない痛そうなアニメ無し
					damageInfo.HitEffectParam.IsUseDamageTakeMotion = false;		// 攻撃演出で防御ではのけぞりモーションへ移行しない
					damageInfo.HitSEParam.IsEnableNormalHitSE = false;				// 通常攻撃のSEは無し
					damageInfo.HitSEParam.IsEnableNormalDamageTakeSE = false;       // 通常攻撃のSEは無し
					damageInfo.HitSEParam.skillSEParam.isUseThisSE = false;			// スキル用のSE再生は無し
					damageInfo.CamShakeParam.isShake = false;						// カメラ演出無し

					// Clears the value first so this character's damage counts as played, then
					// applies the hit without the usual hit visuals and sounds.
					battleChara.DamageOverTimeThisTurn = null;
					targetSquad.TakeDamageImmediatly(damageInfo);

					yield return new WaitForSeconds(damageOverTimeInterval);
				}

				yield return BattleSoundUtil.WaitSE();
				BattleSceneSingletonBase<BattleHUD>.Instance.MainHudPanel.LogWindow.EnableSpeedUp = true;
			}

			yield return SwitchPhaseRoutine("phase_trait");
		}

		/// <summary>
		/// Counts a character only with a nonzero cure effect ID and a positive amount; a null list
		/// gives false.
		/// </summary>
		private bool IsThereAnyCureHpChara(List<IBattleChara> charaList)
		{
			if (charaList == null)
			{
				return false;
			}

			return charaList.Find(delegate (IBattleChara chara)
			{
				return chara.CharacterTypeCureInfoThisTurn.CureEffectID != 0 && chara.CharacterTypeCureInfoThisTurn.CureAmount > 0;
			}) != null;
		}

		private bool IsThereAnyCureAbnormalStateChara(List<IBattleChara> charaList)
		{
			if (charaList == null)
			{
				return false;
			}

			return charaList.Find(delegate (IBattleChara chara)
			{
				return chara.CharacterTypeCureInfoThisTurn.AbnormalStateToleranceEffectID != 0;
			}) != null;
		}

		/// <summary>
		/// Returns true when any character still has damage-over-time data; a null list gives
		/// false.
		/// </summary>
		private bool IsThereAnyDamagedOverTimeChara(List<IBattleChara> damagedCharaList)
		{
			if (damagedCharaList == null)
			{
				return false;
			}

			return damagedCharaList.Find(delegate (IBattleChara chara)
			{
				return chara.DamageOverTimeThisTurn != null;
			}) != null;
		}

		/// <summary>
		/// Starts from a 0.2 s wait. A front squad waits until it is idle, then takes the cure as
		/// negative ReoverHp damage, and the recovery effect and sound play. Otherwise the matching
		/// panel's Recover is tried. When a heal was shown, the wait grows to 0.5 s.
		/// </summary>
		private IEnumerator PlayCureHpEffect(IBattleChara battleChara)
		{
			float waitTime = 0.2F;
			BattleUnit unit = (battleChara.GetSide() == Side.A) ? BattleSceneSingletonBase<BattleGameInfo>.Instance.FriendUnit : BattleSceneSingletonBase<BattleGameInfo>.Instance.EnemyUnit;
			BattleSquad squad = unit.SquadOfIndex(battleChara.GetPositionIndex());

			if (squad != null && !squad.Rear)
			{
				while (squad.IsSquadDoingSomething())
				{
					yield return null;
				}

				BattleDamageInfo damageInfo = new BattleDamageInfo();
				// Turns the cure into negative damage, so a cure of 120 becomes DamageAmount -120.
				damageInfo.DamageAmount = -battleChara.CharacterTypeCureInfoThisTurn.CureAmount;
				damageInfo.TraitAddedSkillGauge = 0;
				damageInfo.TargetSquad = squad;
				damageInfo.damageType = DamageType.ReoverHp;
				damageInfo.IsCureReaction = true;
				damageInfo.CamShakeParam.isShake = false;
				damageInfo.HitSEParam.IsEnableNormalHitSE = false;
				damageInfo.HitSEParam.skillSEParam.isUseThisSE = false;
				damageInfo.HitEffectParam.IsDisableNormalHitEffect = true;
				damageInfo.HitEffectParam.AddHitEffectName = string.Empty;

				squad.TakeDamageImmediatly(damageInfo);

				BattleSceneSingletonBase<BattleEffect>.Instance.EmitEffect("fx_skill_recovery01", squad.BaryCenter, squad.transform.rotation);
				BattleSoundUtil.PlaySE("BattleSkillRepairSE", "SkillRecovery");

				waitTime += 0.3F;
			}
			else
			{
				// Reached when no squad is found or the squad is in the rear. The panel is matched
				// by character ID from the HUD's full list.
				BattleCharaStatusBase statusBase = BattleSceneSingletonBase<BattleHUD>.Instance.GetAllStatusBase().Find(delegate (BattleCharaStatusBase x)
				{
					return x.GetBattleChara().GetId() == battleChara.GetId();
				});

				if (statusBase != null && statusBase.Recover(battleChara.CharacterTypeCureInfoThisTurn.CureAmount))
				{
					BattleSoundUtil.PlaySE("BattleSkillRepairSE", "SkillRecovery");

					waitTime += 0.3F;
				}
			}

			yield return WaitIfNotScreenIsTapped(waitTime);
		}
	}
}
