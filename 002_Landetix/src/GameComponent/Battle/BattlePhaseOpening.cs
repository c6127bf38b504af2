/*
 * Runs the battle's opening presentation as the "opening" state, then hands control to
 * "pre_deploy". The coroutine plays the first-tutorial cut-in when needed, starts the BGM and the
 * camera move, shows the attack rate and opens the main HUD. For battles that are not
 * another-player type, it also initializes the first turn and deploys the enemy. It then shows, in
 * turn, the CWF effect log, a location skill, and leader skill and special feature effects for
 * side A and then side B, pausing only after items that were actually displayed. Turn-start trait
 * recoveries from that first turn are kept in a field and played once the HUD has finished
 * opening.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model.Battle;


namespace Landetix.GameComponent.Battle
{
	public class BattlePhaseOpening : BattlePhase
	{
		/// <summary>
		/// Holds the trait recoveries returned by InitializeOneTurn; it is filled only in battles
		/// that are not another-player type, so for another-player battles the check near the end
		/// of the coroutine skips it.
		/// </summary>
		List<TurnStartTraitRecovery> triggredLogParameters = null;

		public BattlePhaseOpening()
			: base()
		{
			this.stateName = "opening";
		}

		protected override bool IsBackkeyAcceptable()
		{
			return true;
		}

		protected override void OnBeginState(string previousPhase)
		{
			// Lets the log window speed up its text for the whole opening; this phase never turns
			// it off.
			BattleSceneSingletonBase<BattleHUD>.Instance.MainHudPanel.LogWindow.EnableSpeedUp = true;
		}

		protected override void OnEndState(string nextPhase)
		{
		}

		protected override IEnumerator Coroutine()
		{
			// The first tutorial battle adds a bloom fade-in and a cut-in. Only half the cut-in's
			// length is waited, so with a 4 s cut-in the BGM and camera animation start 2 s in,
			// while the cut-in is still playing.
			if (BattleSceneSingletonBase<BattleGameInfo>.Instance.IsFirstTutorialBattle)
			{
				BattleSceneSingletonBase<BattleCameraDirector>.Instance.ActiveCamera.BloomFadeIn(1.5F);
				yield return new WaitForSeconds(1.125F);

				float tutorialCutinLength = BattleSceneSingletonBase<BattleCutScene>.Instance.GetFirstTutorialBattleCutinLength();
				BattleSceneSingletonBase<BattleCutScene>.Instance.PlayFirstTutorialBattleCutin(null);
				yield return new WaitForSeconds(tutorialCutinLength * 0.5F);
			}

			BattleSoundUtil.PlayBGM();
			BattleSceneSingletonBase<BattleCameraDirector>.Instance.ActiveCamera.PlayAnimation("OpeningToDeploy", 1F);

			if (BattleSceneSingletonBase<BattleHUD>.Instance.CanShowAttackRate())
			{
				BattleSceneSingletonBase<BattleHUD>.Instance.ShowAttackRate();
				// Gives the attack rate display its time through WaitIfNotScreenIsTapped before
				// the HUD opens.
				yield return WaitIfNotScreenIsTapped(1F);
			}

			BattleSceneSingletonBase<BattleHUD>.Instance.MainHudPanel.Open(0.25F);

			// Turn setup and enemy deployment happen here only outside another-player battles.
			// pre_deploy sees that it was entered from "opening" and skips both, so neither is
			// done twice.
			if (!BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.IsAnotherPlayerBattleType)
			{
				triggredLogParameters = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.Operator.InitializeOneTurn();
				yield return StartCoroutine(BattlePhaseCommand.DeployEnemey(null, 0.25F));
			}

			// Each Show call returns whether it displayed anything, so a pause follows only items
			// that appeared and hidden ones cost no time.
			if (this.ShowCWFSpecialEffect())
			{
				yield return WaitIfNotScreenIsTapped(1F);
			}

			if (this.ShowLocationSkill())
			{
				yield return WaitIfNotScreenIsTapped(1F);
			}

			if (this.ShowLeaderSkillEffect(Side.A))
			{
				yield return WaitIfNotScreenIsTapped(1F);
			}

			if (this.ShowSpecialFeatureEffect(Side.A))
			{
				yield return WaitIfNotScreenIsTapped(1F);
			}

			if (this.ShowLeaderSkillEffect(Side.B))
			{
				yield return WaitIfNotScreenIsTapped(1F);
			}

			if (this.ShowSpecialFeatureEffect(Side.B))
			{
				yield return WaitIfNotScreenIsTapped(1F);
			}

			// Polls each frame until the 0.25 s HUD open started above has finished, so the
			// skill-available markers are refreshed on an opened panel.
			while (BattleSceneSingletonBase<BattleHUD>.Instance.MainHudPanel.IsOpeningOrClosing())
			{
				yield return null;
			}

			BattleSceneSingletonBase<BattleHUD>.Instance.CharaStatus.UpdateSkillAvailableEffect();

			if (triggredLogParameters != null && triggredLogParameters.Count > 0)
			{
				// Uses the same static routine that pre_deploy runs each turn, then adds a
				// half-second wait.
				yield return StartCoroutine(BattlePhasePreDeployUnit.ProcessTurnStartTrait(triggredLogParameters));
				yield return WaitIfNotScreenIsTapped(0.5F);
			}

			yield return SwitchPhaseRoutine("pre_deploy");
		}

		/// <summary>
		/// Writes one localized line to side A's log for each message in the battle's CWF
		/// parameter. It returns false when the parameter is null or has no messages, so the caller
		/// skips its pause.
		/// </summary>
		private bool ShowCWFSpecialEffect()
		{
			CWFSpecialEffectLogParameter cwfSpecialEffectLogParameter = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetCWFSpecialEffectLogParameter();

			if (cwfSpecialEffectLogParameter == null)
			{
				return false;
			}

			int showCount = 0;

			foreach (CWFSpecialEffectLogParameter.SpecialEffectMessage specialEffectMessage in cwfSpecialEffectLogParameter.specialEffectMessages)
			{
				string localizeText = TeldaRel.Localize.Text.Get("battle.cwf_special_effect_log", specialEffectMessage.message);
				BattleSceneSingletonBase<BattleHUD>.Instance.MainHudPanel.LogWindow.ShowText(localizeText, Side.A);
				showCount++;
			}

			return showCount > 0;
		}

		/// <summary>
		/// Shows at most one location skill: side A's if it is valid, otherwise side B's. When both
		/// sides have one, only side A's appears. The effect is placed at the position of the squad
		/// at index 1 of that unit.
		/// </summary>
		private bool ShowLocationSkill()
		{
			BattleUnit unit = null;
			if (BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetLocationSkill(Side.A).IsValid())
			{
				unit = BattleSceneSingletonBase<BattleGameInfo>.Instance.FriendUnit;
			}
			else if (BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetLocationSkill(Side.B).IsValid())
			{
				unit = BattleSceneSingletonBase<BattleGameInfo>.Instance.EnemyUnit;
			}

			if (unit == null)
			{
				return false;
			}

			Side side = unit.GetSide();
			BattleSceneSingletonBase<BattleEffect>.Instance.EmitLocationSkillEffect(side, unit.SquadOfIndex(1).transform.position, Quaternion.identity);
			BattleSoundUtil.PlaySE("BattleUISE", "LocationSkill");
			BattleSceneSingletonBase<BattleHUD>.Instance.MainHudPanel.LogWindow.ShowLocationSkill(side, BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetLocationSkill(side));
			return true;
		}

		/// <summary>
		/// Checks the side's unit-level passive skill first, then marks each of that side's status
		/// panels whose own character has a valid passive skill. The log line and sound play once
		/// for the whole side, and only if at least one panel was marked.
		/// </summary>
		private bool ShowLeaderSkillEffect(Side side)
		{
			bool isShowEffect = false;

			BattlePassiveSkillReviser passiveSkill = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetUnitIF(side).GetPassiveSkill();
			if (passiveSkill != null && passiveSkill.IsValid())
			{
				var type = BattleCharaStatusBase.IndividualEffectType.LeaderSkill;
				List<BattleCharaStatusBase> battleCharaStatusList = BattleSceneSingletonBase<BattleHUD>.Instance.CharaStatus.GetSideStatusBase(side);
				foreach (BattleCharaStatusBase battleCharaStatus in battleCharaStatusList)
				{
					IBattleChara battleChara = battleCharaStatus.GetBattleChara();
					if (this.IsShowIndividualEffect(battleChara, type))
					{
						battleCharaStatus.ShowIndividualEffect(type);
						isShowEffect = true;
					}
				}
			}

			if (isShowEffect)
			{
				BattleSceneSingletonBase<BattleHUD>.Instance.MainHudPanel.LogWindow.ShowLeaderSkill(side, passiveSkill);
				BattleSoundUtil.PlaySE("BattleUISE", "LeaderSkill");
			}

			return isShowEffect;
		}

		/// <summary>
		/// Works like the leader skill check but is gated on IsThereAnySpecialFeaturedChara, and
		/// plays the same "LeaderSkill" sound.
		/// </summary>
		private bool ShowSpecialFeatureEffect(Side side)
		{
			bool isShowEffect = false;

			bool existSpecialFeaturedChara = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetUnitIF(side).IsThereAnySpecialFeaturedChara();
			if (existSpecialFeaturedChara)
			{
				var type = BattleCharaStatusBase.IndividualEffectType.SpecialFeature;
				List<BattleCharaStatusBase> battleCharaStatusList = BattleSceneSingletonBase<BattleHUD>.Instance.CharaStatus.GetSideStatusBase(side);
				foreach (BattleCharaStatusBase battleCharaStatus in battleCharaStatusList)
				{
					IBattleChara battleChara = battleCharaStatus.GetBattleChara();
					if (this.IsShowIndividualEffect(battleChara, type))
					{
						battleCharaStatus.ShowIndividualEffect(type);
						isShowEffect = true;
					}
				}
			}

			if (isShowEffect)
			{
				BattleSceneSingletonBase<BattleHUD>.Instance.MainHudPanel.LogWindow.ShowSpecialFeature(side);
				BattleSoundUtil.PlaySE("BattleUISE", "LeaderSkill");
			}

			return isShowEffect;
		}

		/// <summary>
		/// Decides per character: LeaderSkill needs a valid passive skill, and SpecialFeature needs
		/// IsValidSpecialFeature. A null character logs an error and gives false, and any other
		/// type also gives false.
		/// </summary>
		private bool IsShowIndividualEffect(IBattleChara chara, BattleCharaStatusBase.IndividualEffectType type)
		{
			if (chara == null)
			{
				Debug.LogError("chara is null");
				return false;
			}

			bool isShowEffect = false;
			switch (type)
			{
			case BattleCharaStatusBase.IndividualEffectType.LeaderSkill:
				if (chara.GetPassiveSkill().IsValid())
				{
					isShowEffect = true;
				}
				break;
			case BattleCharaStatusBase.IndividualEffectType.SpecialFeature:
				if (chara.IsValidSpecialFeature())
				{
					isShowEffect = true;
				}
				break;
			}

			return isShowEffect;
		}
	}
}
