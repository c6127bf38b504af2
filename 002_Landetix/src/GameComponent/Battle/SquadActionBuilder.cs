/*
 * Turns a model BattleAction into a squad action for the battle view. It reads the owner, skill
 * and special action, and converts each model damage entry into a BattleDamageInfo. Each converted
 * entry is sorted into a front list or a rear list. These are packed into a SquadActionInfo, and
 * the action class is chosen from it. Squads are resolved from the friend or enemy unit in
 * BattleGameInfo by the chara's side and position index.
 */
using UnityEngine;
using System.Collections.Generic;

using BattleActiveSkill = Landetix.Model.Battle.BattleActiveSkillModel;

namespace Landetix.GameComponent.Battle
{
	public class SquadActionBuilder
	{
		#region --Fields--
		private Landetix.Model.Battle.BattleAction actionModel;
		#endregion

		#region --Constractor--

		public SquadActionBuilder(Landetix.Model.Battle.BattleAction battleActionModel)
		{
			this.actionModel = battleActionModel;
		}

		#endregion

		public SquadActionBase CreateSquadAction()
		{
			Landetix.Model.Battle.IBattleChara ownerchara = this.GetOwnerchara();
			BattleSquad ownerSquad = this.GetInstigatorSquad();

			BattleActiveSkill skill = this.GetSkill();
			Landetix.Model.Battle.BattleSpecialActionModel specialActionModel = actionModel.GetSpecialActionModel();

			// Without a skill the type is INVALID, both flags are false and the prefab path is
			// empty.
			Landetix.Model.Battle.SkillType skillType =
				skill == null ? Landetix.Model.Battle.SkillType.INVALID : skill.GetSkillType();
			bool isSuperSkill = skill != null ? skill.CurrentSkillParam.IsSuperSkill : false;
			string skillPrefabPath = skill != null ? skill.CurrentSkillParam.PrefabPath : string.Empty;
			// The special prefab path is queried only when a special action model exists.
			string specialActionPrefabPath = specialActionModel != null ? actionModel.GetSpecialActionPrefabPath() : string.Empty;
			bool IsDamageMultipleTimes = skill != null ? skill.CurrentSkillParam.IsDamageMultipleTimes : false;
			int traitAddedSkillGauge = actionModel.TraitAddedSkillGauge;

			List<BattleDamageInfo> damageInfoList = new List<BattleDamageInfo>();
			List<BattleDamageRearInfo> damageRearInfoList = new List<BattleDamageRearInfo>();
			foreach (var damageInfo in this.GetDamageInfo())
			{
				// Status, buff-clear and type-effect lists are copied into new lists, and buff
				// infos and combo info are cloned, so later changes to the model entry do not
				// reach the view. The receiver trigger list is assigned directly and stays shared.
				BattleDamageInfo convertedDamageInfo = new BattleDamageInfo();

				convertedDamageInfo.FromSquad = ownerSquad;
				// PawnType holds the attacker's attribute, not the target's.
				convertedDamageInfo.PawnType = ownerchara.GetAttribute();
				convertedDamageInfo.Weakness = damageInfo.attributeMatchType;
				convertedDamageInfo.DamageAmount = damageInfo.damageValue;
				convertedDamageInfo.IsDeath = damageInfo.isDeath;
				convertedDamageInfo.MaxHpDec = damageInfo.maxHpDec;
				convertedDamageInfo.damageType = damageInfo.damageType;
				convertedDamageInfo.AddedAbnormalStates =
					new List<Landetix.Model.Character.Trait.AbnormalStateID>(damageInfo.addedAbnormalStates);
				convertedDamageInfo.ResistedAbnormalStates =
					new List<Landetix.Model.Character.Trait.AbnormalStateID>(damageInfo.resistedAbnormalStates);
				convertedDamageInfo.CuredAbnormalStates =
					new List<Landetix.Model.Character.Trait.AbnormalStateID>(damageInfo.curedAbnormalStates);
				
				foreach ( Landetix.Model.Battle.BufInfo tBufInfo in damageInfo.bufInfos ) {
					convertedDamageInfo.bufInfos.Add( tBufInfo.Clone() );
				}
				convertedDamageInfo.clearedBufs = new List<Landetix.Model.Battle.BufID>(damageInfo.clearedBufs);

				convertedDamageInfo.characterTypeEffectsAtk = new List<uint>(damageInfo.characterTypeEffectsAtk);
				convertedDamageInfo.characterTypeEffectsDef = new List<uint>(damageInfo.characterTypeEffectsDef);
				
				convertedDamageInfo.SkillGaugeRecoverAmountBySkill = damageInfo.skillGaugeRecoverBySkill;
				convertedDamageInfo.TraitAddedSkillGauge = damageInfo.TraitAddedSkillGauge;
				convertedDamageInfo.DropSkillAuraAmount = damageInfo.dropSkillGauge;
				convertedDamageInfo.TriggeredBattleParametersByReceiver = damageInfo.TriggeredBattleParametersByReceiver;

				convertedDamageInfo.activeSkillComboInfo = damageInfo.activeSkillComboInfo == null 
					? null : damageInfo.activeSkillComboInfo.Clone();

				BattleSquad targetSquad = this.GetSquadFromChara(damageInfo.targetChara);
				// A front target must have a squad; without one the entry is logged and dropped. A
				// rear target always goes to the rear list with its chara, even when its squad is
				// null.
				if (damageInfo.targetChara.IsInFront())
				{
					if (targetSquad == null)
					{
						Debug.LogError(string.Format("targetchara [{0}] is in front but there is no BattleSquad", damageInfo.targetChara.GetId()));
					}
					else
					{
						convertedDamageInfo.TargetSquad = targetSquad;
						damageInfoList.Add(convertedDamageInfo);
					}
				}
				else
				{
					convertedDamageInfo.TargetSquad = targetSquad;
					damageRearInfoList.Add(new BattleDamageRearInfo(convertedDamageInfo, damageInfo.targetChara));
				}
			}

			// The info's TargetSquads is built from the front list only.
			SquadActionInfo info = new SquadActionInfo(ownerchara, ownerSquad, skillType, isSuperSkill, skillPrefabPath, 
				IsDamageMultipleTimes, damageInfoList, damageRearInfoList,
				specialActionPrefabPath, actionModel.TriggeredBattleParametersByActor, traitAddedSkillGauge);

			// Special wins over skill, and skill over normal attack: an action with both a skill
			// and a special model becomes SquadActionSpecial.
			if (specialActionModel != null)
			{
				return new SquadActionSpecial(info, specialActionModel);
			}
			else if (skill != null)
			{
				return new SquadActionSkill(info);
			}
			else
			{
				return new SquadActionNormalAttack(info);
			}
		}

		/// <summary>
		/// Side A maps to the friend unit; any other side maps to the enemy unit.
		/// </summary>
		public BattleUnit GetUnitOfSide(Landetix.Model.Battle.Side s)
		{
			BattleUnit unit = null;
			if(s == Landetix.Model.Battle.Side.A)
			{
				unit = BattleSceneSingletonBase<BattleGameInfo>.Instance.FriendUnit;
			}
			else
			{
				unit = BattleSceneSingletonBase<BattleGameInfo>.Instance.EnemyUnit;
			}
			return unit ;
		}

		public BattleSquad GetInstigatorSquad()
		{
			BattleUnit unit = GetUnitOfSide(this.GetOwnerchara().GetSide());

			int positionIndex = this.GetOwnerchara().GetPositionIndex();

			BattleSquad instigatorSquad = unit.SquadOfIndex(positionIndex);
			return instigatorSquad;
		}

		/// <summary>
		/// Adds one squad per damage entry, front and rear, including nulls and repeats. This
		/// differs from SquadActionInfo.TargetSquads, which holds front entries only.
		/// </summary>
		public List<BattleSquad> GetTargetSquads()
		{
			var squadList = new List<BattleSquad>();
			foreach (var damageInfo in this.GetDamageInfo())
			{
				var chara = damageInfo.targetChara;
				var unit = GetUnitOfSide(chara.GetSide());
				var squad = unit.SquadOfIndex(chara.GetPositionIndex());
				squadList.Add(squad);
			}
			return squadList;
		}
		public BattleSquad GetSquadFromChara(Landetix.Model.Battle.IBattleChara chara)
		{
			BattleUnit unit = GetUnitOfSide(chara.GetSide());		
			var squad = unit.SquadOfIndex(chara.GetPositionIndex());
			return squad;		
		}

		/// <summary>
		/// Below 1 gives Weak, above 1 gives Strong, and exactly 1.0 gives Even; for example 0.8 is
		/// Weak and 1.2 is Strong. NaN fails both tests and gives Even.
		/// </summary>
		public Landetix.Model.Battle.PawnAttributeMatchType GetWeakness(float attributeScale)
		{
			if(attributeScale < 1.0f){
				return Landetix.Model.Battle.PawnAttributeMatchType.Weak;
			}
			else if(attributeScale > 1.0f)
			{
				return Landetix.Model.Battle.PawnAttributeMatchType.Strong;
			}
			
			return Landetix.Model.Battle.PawnAttributeMatchType.Even;
		}


		/// <summary>
		/// Gets the battle action source(chara).
		/// </summary>
		/// <returns>The ownerchara.</returns>
		public Landetix.Model.Battle.IBattleChara GetOwnerchara()
		{
			return actionModel.GetOwnerchara();
		}

		public  List<Landetix.Model.Battle.BattleAction.ActionDamageInfo> GetDamageInfo()
		{
			return actionModel.GetDamageInfo();
		}


		/// <summary>
		/// Gets the active skill.
		/// </summary>
		/// <returns>The skill.</returns>
		public BattleActiveSkill GetSkill()
		{
			return actionModel.GetSkill();
		}

		/// <summary>
		/// Sums the skill gauge dropped by every damage entry, for example 3 + 0 + 5 = 8; with no
		/// entries the result is 0.
		/// </summary>
		public int GetTotalDropSkillGauge()
		{
			int total = 0;
			foreach (var damageInfo in this.GetDamageInfo())
			{
				total += damageInfo.dropSkillGauge;
			}
			return total;
		}
	}
}
