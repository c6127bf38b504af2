/*
 * Builds the prioritized action for a character that invokes its active skill this turn. The
 * callback first checks abnormal states that replace the action or seal the skill. Otherwise it
 * runs the skill once per execute count. Each run picks targets and, for each living target,
 * applies damage or healing by damage type. It then applies an abnormal-state add or cure, buffs
 * and skill-gauge recovery, and finally records the combo info and logs the use. Physical and wis
 * damage share one chain of multiplied coefficients that is truncated to int once at the end.
 */
using Landetix.Dao.MasterData;
using System.Collections.Generic;
using System.Linq;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Battle
{
	public class BattleActionCreatorSkill : BattleActionCreatorBase
	{
		public BattleActionCreatorSkill(BattleActionOrganizer organizer) : base (organizer)
		{
		}
		
		/// <summary>
		/// The priority is fixed here from the skill's invoke timing, the side and the deploy
		/// position. The returned lambda is what carries out the skill when it is called with the
		/// action options.
		/// </summary>
		public override PrioritizeAction CreateAction(DeploymentInfo act
			, bool isAttackingSide
			, OneTurnCharaOrder attackerUnit
			, OneTurnCharaOrder defenderUnit
			)
		{
			BattleChara actChara = act.Chara;
			BattleActiveSkillParam param = actChara.GetActiveSkill().CurrentSkillParam;
			
			int pri = ActionPriorityCalcurator.CalcPriority(param.InvokeTiming
				, isAttackingSide
				, act.PositionIndex
				, actChara
				);
			
			PrioritizeAction priAct = new PrioritizeAction(pri, (actionOptionParameter) => {
				// 状態異常による、通常攻撃への変更ならこっち
				BattleSpecialActionModel changeActiveSkillModel;
				// A state that disables action may supply a replacement special action. If it
				// does, that action runs; if not, the lambda returns null and no action is
				// produced. The random source is passed in so the check can roll.
				bool isChanged = actChara.IsDisableActionByAbnormalState(out changeActiveSkillModel, Rand);
				if (isChanged) {
					if (changeActiveSkillModel != null) {
						return InvokeAbnormalStateSpecialAction(actChara, changeActiveSkillModel);
					}
					return null;
				// 変更による発動か
				} else {
					// スキル使用しない状態異常（封印）ならこっち
					if (actChara.IsDisableSkillByAbnormalState(out changeActiveSkillModel)) {
						BattleSpecialActionModel specialActiveSkillModel = changeActiveSkillModel;
						if (specialActiveSkillModel != null) {
							return InvokeAbnormalStateSpecialAction(actChara, specialActiveSkillModel);
						}
						return null;
					}
					
					// The real skill runs only when neither state applies. The combo info travels
					// inside actionOptionParameter.
					return InvokeSkill(actChara, attackerUnit, defenderUnit, actionOptionParameter);
				}
			}
			, true
			, actChara
			);
			return priAct;
		}
		
		/// <summary>
		/// Returns null when the result callback asks to stop or the caster is dead, so a character
		/// killed earlier does not act. One BattleAction collects the damage info of every
		/// execution. The trait parameters are fetched once, filtered by super versus normal skill
		/// and by the valid type of the skill.
		/// </summary>
		private BattleAction InvokeSkill(BattleChara skillInvokedChara
			, OneTurnCharaOrder attackingUnit
			, OneTurnCharaOrder defendingUnit
			, ActionOptionParameter actionOptionParameter
			)
		{
			// ユーザー側の打ち切り判定が入ったか
			if (CheckAvailableResultCallback())
			{
				return null;
			}
			
			// 死んでいたら、何もしない
			if (!skillInvokedChara.IsAlive()) {
				return null;
			}
			
			BattleActiveSkillModel skill = skillInvokedChara.GetActiveSkill();
			if (skill == null) {
				throw new System.Exception("skill model is null");
			}
			BattleAction skillAction = new BattleAction (skillInvokedChara);
			skillAction.SetSkillInfo(skill);
			
			BattleActionType skillActionType = skill.IsSuperSkill() ? BattleActionType.SuperSkill : BattleActionType.NormalSkill;
			TraitBattleParamData.ParamTargetValidType validType = GetSkillTraitValidType(skill);
			List<TraitBattleParameter> availableParams = skillInvokedChara.BattleParameterReviser.GetAvailableParameters(TraitInvocationType.Attack, skillActionType, validType);
			
			// 何回同じスキルを使うか(連続攻撃などのパターンを考慮しループが必要)
			for (int i = 0; i < skill.CurrentSkillParam.ExecuteTimes; i++) 
			{
				InvokeSkillMain (skillAction, skillInvokedChara, attackingUnit, defendingUnit, skill, availableParams, actionOptionParameter);
			}
			
			// 戦術による回復等
			if (skillInvokedChara.IsSkillUsed()) {
				TraitAddSkillGaugeForAttacker(skillAction, skillInvokedChara, availableParams);
			}
			
			return skillAction;
		}
		
		/// <summary>
		/// Maps the skill type to the condition under which a trait parameter counts. Damage and
		/// abnormal-add skills map to attack, HP and abnormal cures to cure, and gauge recovery and
		/// buffs to their own types. Any other type is logged as an error and falls back to
		/// ValidAlways.
		/// </summary>
		private TraitBattleParamData.ParamTargetValidType GetSkillTraitValidType(BattleActiveSkillModel skill)
		{
			TraitBattleParamData.ParamTargetValidType	ret = TraitBattleParamData.ParamTargetValidType.ValidAlways;
			SkillType skillType = skill.GetSkillType ();
			switch (skillType) {
			case SkillType.PhysicalDamage:
			case SkillType.WisDamage:
			case SkillType.AbnormalAdd:
				ret = TraitBattleParamData.ParamTargetValidType.ValidOnAttack;
				break;
			case SkillType.RecoverHp:
			case SkillType.AbnormalCure:
				ret = TraitBattleParamData.ParamTargetValidType.ValidOnCure;
				break;
			case SkillType.RecoverSkillGauge:
				ret = TraitBattleParamData.ParamTargetValidType.ValidOnSkillGaugeUp;
				break;
			case SkillType.Buff:
				ret = TraitBattleParamData.ParamTargetValidType.ValidOnBuf;
				break;
			default:
				global::Debug.LogError(string.Format("unhandled skill type [{0}], skill Id [{1}], name [{2}], validation [{3}], super [{4}]", skillType, skill.CurrentSkillParam.ID, skill.CurrentSkillParam.Name, skill.CurrentSkillParam.IsValid, skill.CurrentSkillParam.IsSuperSkill));
				ret = TraitBattleParamData.ParamTargetValidType.ValidAlways;
				break;
			}
			return ret;
		}
		
		/// <summary>
		/// Targets come from the caster's position and the skill's target type, and dead targets
		/// are skipped. For each target the steps run in a fixed order: damage or heal, abnormal
		/// state, buff, gauge recovery, combo info, then the used flag and the log entry.
		/// </summary>
		private void InvokeSkillMain(BattleAction skillAction, BattleChara skillInvokedChara, OneTurnCharaOrder attackingUnit, OneTurnCharaOrder defendingUnit, BattleActiveSkillModel skill, List<TraitBattleParameter> availableParams, ActionOptionParameter actionOptionParameter)
		{
			List<BattleChara> defendingCharaList =
				TargetDecider.GetTargetCharaList(skillInvokedChara.GetPositionIndex(),
				attackingUnit,
				defendingUnit,
				skill.CurrentSkillParam._TargetType);

			foreach (BattleChara defendingChara in defendingCharaList) 
			{
				if (!defendingChara.IsAlive()) 
				{
					continue;
				}
				
				BattleAction.ActionDamageInfo attackDamageInfo = skillAction.CreateDamageInfo(defendingChara);
				
				// Trait parameters are filtered again against each target's attribute, so
				// attribute-conditional traits are decided per target.
				List<TraitBattleParameter> invokerAttributeCheckedParams = TraitBattleParameterReviser.GetAttributeCheckedParameters(availableParams, defendingChara);
				// スキルタイプで攻撃するか回復するか
				switch (skill.CurrentSkillParam._DamageType) 
				{
				case DamageType.PhysicalDamage:
					InvokeAttackSkill(skillAction, skillInvokedChara, defendingChara, attackDamageInfo, invokerAttributeCheckedParams, actionOptionParameter);
					break;
				case DamageType.WisDamage:
					InvokeWisAttackSkill(skillAction, skillInvokedChara, defendingChara, attackDamageInfo, invokerAttributeCheckedParams, actionOptionParameter);
					break;
				case DamageType.ReoverHp:
					InvokeRepairSkill (skillAction, skillInvokedChara, defendingChara, attackDamageInfo, invokerAttributeCheckedParams);
					break;
				default:
					// do nothing
					break;
				}
				
				// 状態異常が発生するか
				switch (skill.CurrentSkillParam._AbnormalStateWorkType) {
				case BattleActiveSkillParam.AbnormalStateWorkType.Add: {
					AbnormalStateID abnormalStateId = skill.CurrentSkillParam.AbnormalStateID;
					int abnormalStateProb = skill.CurrentSkillParam.AddAbnormalStateProb;
					// The master data gives the probability in percent, so 30 becomes a 0.3 hit
					// rate.
					float additionalHitRate = (float)abnormalStateProb / (float)100;
					// 状態異常発動する
					bool invokeSuccess;	// not used
					LotAddAbnormalState(abnormalStateId, additionalHitRate, skillInvokedChara, defendingChara, attackDamageInfo, out invokeSuccess);
					break;
					}
				case BattleActiveSkillParam.AbnormalStateWorkType.Cure:
					InvokeAbnormalRepairSkill (skillInvokedChara, defendingChara, attackDamageInfo);
					break;
				default:
					break;
				}
				
				// バフが発生するか
				InvokeBuffSkill (skillInvokedChara, defendingChara, attackDamageInfo);
				
				// SG回復が発生するか
				if (skill.CurrentSkillParam.RecoverSkillGaugeRate > 0.0f
					&& skillInvokedChara.GetId() != defendingChara.GetId()) // 非対象の場合は仲間から自身へ
				{
					InvokeRecoverSkillGaugeSkill(skillInvokedChara, defendingChara, attackDamageInfo);
				}
				
				global::Debug.Log("\tskill invoked: id:" + skillInvokedChara.GetActiveSkill().CurrentSkillParam.Description);

				// Every target of this execution records the same combo info from the option
				// parameter.
				attackDamageInfo.SetActiveSkillComboInfo(actionOptionParameter.comboInfo);
				
				// 魔法にしか戦術効果を効かせないためのフラグ
				// 魔法が空だったら魔法を打ってないとみなして戦術発動しない
				skillInvokedChara.SetSkillUsed();
				
				EnemyBattleLog.RecordSkillUse(skillInvokedChara.GetSide(), skillInvokedChara.GetIndexInUnit(), (int)skill.CurrentSkillParam.ID, skill.CurrentSkillParam.IsSuperSkill);
			}
		}

		/// <summary>
		/// The base damage comes from the caster's and the target's wis plus the caster's HP
		/// inputs, and the coefficients then multiply into one scale. Example: WisDamageCoeff 150,
		/// caused and received coefficients of 1.0, a damage reduction of 0.5 and the second combo
		/// slot give 1.5 × 0.5 × 1.1 = 0.825, so a base of 1000 becomes 825.
		/// </summary>
		private void InvokeWisAttackSkill(BattleAction skillAction, BattleChara skillInvokedChara, BattleChara defendingChara, BattleAction.ActionDamageInfo actionDamageInfo, List<TraitBattleParameter> invokerAttributeCheckedParams, ActionOptionParameter actionOptionParameter)
		{
			DamageSpec spec = this.Damage.GetWisDamageValue(skillInvokedChara.GetWis(defendingChara, CWFSpecialEffectReviser), defendingChara.GetWis(skillInvokedChara, CWFSpecialEffectReviser), skillInvokedChara.GetHp(), skillInvokedChara.GetHpMax(), skillInvokedChara.GetSide()); 

			// ダメージ係数適用
			float totalDamageScale = 1f;	// 1%単位
			totalDamageScale *= (float)skillInvokedChara.GetActiveSkill().CurrentSkillParam.WisDamageCoeff / 100.0f;
			
			List<TraitBattleParameter> defAttributeCheckedParams = LotDefenderTraitAttributeCheckedParams(skillInvokedChara, defendingChara);
			
			totalDamageScale *= this.ApplyCausedDamageCoeff(skillAction, skillInvokedChara, invokerAttributeCheckedParams);
			totalDamageScale *= this.ApplyReceivedDamageCoeff(actionDamageInfo, defendingChara, defAttributeCheckedParams);

			CharacterTypeReviser ctReviser = defendingChara.CharacterTypeReviser;
			// The reduction is clamped so a coefficient above 1 gives a zero multiplier instead of
			// a negative one. For example, 0.3 gives 0.7 and 1.4 gives 0.
			float invAtkDmgRed = System.Math.Max(1f - ctReviser.GetDamageReductionCoeff(skillInvokedChara), 0f);
			totalDamageScale *= invAtkDmgRed;
			
			// Records the last-invoked character-type effects on the damage info, using the wis
			// effect ids for both attack and defense.
			skillInvokedChara.CharacterTypeReviser.AddCharacterTypeEffectAtk(actionDamageInfo, skillInvokedChara.CharacterTypeReviser.LastInvokedEffectIdWis);
			ctReviser.AddCharacterTypeEffectDef(actionDamageInfo, ctReviser.LastInvokedEffectIdWis);
			ctReviser.AddCharacterTypeEffectDef(actionDamageInfo, ctReviser.LastInvokedEffectIdDamageReduction);

			totalDamageScale *= actionOptionParameter.comboInfo == null ? 1f : actionOptionParameter.comboInfo.DamageCoeff;
			
			// Truncation happens once, after all multipliers, so fractions are dropped only at the
			// end.
			spec.damage = (int)(spec.damage * totalDamageScale);
			
			ApplyDamage(spec, DamageType.WisDamage, actionDamageInfo, skillInvokedChara.GetActiveSkill().CurrentSkillParam._TargetType, skillInvokedChara, invokerAttributeCheckedParams, defendingChara, defAttributeCheckedParams);
			
			// 死亡した際などのハンドルなど
			PostProcessDamage(skillAction, actionDamageInfo, spec, skillInvokedChara, invokerAttributeCheckedParams, defendingChara, defAttributeCheckedParams);
		}
		
		/// <summary>
		/// Follows the same chain as the wis version, but the base uses atk against def and both
		/// attributes. It also multiplies in the caster's give-damage coefficient and the target's
		/// take-damage coefficient, which the wis path does not use.
		/// </summary>
		private void InvokeAttackSkill(BattleAction skillAction, BattleChara skillInvokedChara, BattleChara defendingChara, BattleAction.ActionDamageInfo actionDamageInfo, List<TraitBattleParameter> invokerAttributeCheckedParams, ActionOptionParameter actionOptionParameter)
		{
			DamageSpec spec = 
				this.Damage.GetDamageValue(
					skillInvokedChara.GetAtk(defendingChara, CWFSpecialEffectReviser), 
					defendingChara.GetDef(skillInvokedChara, CWFSpecialEffectReviser),
					skillInvokedChara.GetHp(),
					skillInvokedChara.GetHpMax(),
					skillInvokedChara.GetAttribute(), 
					defendingChara.GetAttribute(),
					skillInvokedChara.GetSide());
			
			// ダメージ係数適用
			float totalDamageScale = 1f;	// 1%単位
			// DmageCoeff is a percentage, so 120 scales the damage by 1.2.
			totalDamageScale *= (float)skillInvokedChara.GetActiveSkill().CurrentSkillParam.DmageCoeff / 100.0f;
			totalDamageScale *= skillInvokedChara.GetGiveDamageCoeff();
			totalDamageScale *= defendingChara.GetTakeDamageCoeff();
			
			List<TraitBattleParameter> defAttributeCheckedParams = LotDefenderTraitAttributeCheckedParams(skillInvokedChara, defendingChara);
			
			totalDamageScale *= this.ApplyCausedDamageCoeff(skillAction, skillInvokedChara, invokerAttributeCheckedParams);
			totalDamageScale *= this.ApplyReceivedDamageCoeff(actionDamageInfo, defendingChara, defAttributeCheckedParams);
			
			CharacterTypeReviser ctReviser = defendingChara.CharacterTypeReviser;
			float invAtkDmgRed = System.Math.Max(1f - ctReviser.GetDamageReductionCoeff(skillInvokedChara), 0f);
			totalDamageScale *= invAtkDmgRed;
			
			skillInvokedChara.CharacterTypeReviser.AddCharacterTypeEffectAtk(actionDamageInfo, skillInvokedChara.CharacterTypeReviser.LastInvokedEffectIdAtk);
			ctReviser.AddCharacterTypeEffectDef(actionDamageInfo, ctReviser.LastInvokedEffectIdDef);
			ctReviser.AddCharacterTypeEffectDef(actionDamageInfo, ctReviser.LastInvokedEffectIdDamageReduction);
			
			totalDamageScale *= actionOptionParameter.comboInfo == null ? 1f : actionOptionParameter.comboInfo.DamageCoeff;
			
			spec.damage = (int)(spec.damage * totalDamageScale);
			
			ApplyDamage(spec, DamageType.PhysicalDamage, actionDamageInfo, skillInvokedChara.GetActiveSkill().CurrentSkillParam._TargetType, skillInvokedChara, invokerAttributeCheckedParams, defendingChara, defAttributeCheckedParams);
			
			// 死亡した際などのハンドルなど
			PostProcessDamage(skillAction, actionDamageInfo, spec, skillInvokedChara, invokerAttributeCheckedParams, defendingChara, defAttributeCheckedParams);
		}

		/// <summary>
		/// The heal is derived from the caster's wis and the repair coefficient. It is then scaled
		/// by the cure trait coefficient and, when a CWFSpecialEffectReviser is set, by its recover
		/// coefficient, truncating to int at each step. For example, a heal of 500 with a cure
		/// coefficient of 1.1 becomes 550. The traits that fed the cure coefficient are recorded on
		/// the action.
		/// </summary>
		private void InvokeRepairSkill(BattleAction skillAction, BattleChara skillInvokedChara, BattleChara defendingChara, BattleAction.ActionDamageInfo actionDamageInfo, List<TraitBattleParameter> invokerAttributeCheckedParams)
		{
			int repairValue = this.Damage.GetRepairValue(skillInvokedChara.GetWis(null, this.CWFSpecialEffectReviser), skillInvokedChara.GetActiveSkill().CurrentSkillParam.RepairCoeff);

			List<TraitBattleParameter> attributeCheckedParams;
			float cureAmountCoeff = skillInvokedChara.BattleParameterReviser.GetCureAmountCoeff(invokerAttributeCheckedParams, out attributeCheckedParams);
			repairValue = (int)((float)repairValue * cureAmountCoeff);
			skillAction.AddBattleParametersOfActor(attributeCheckedParams);
			
			if(CWFSpecialEffectReviser != null)
			{
				repairValue = (int)((float)repairValue * CWFSpecialEffectReviser.GetRecoverSkillCoeff());
			}

			defendingChara.AddHp(repairValue);
			actionDamageInfo.AddRepairInfo(repairValue);
		}
		
		/// <summary>
		/// Clears every abnormal state on the target at once and records a single clear-all entry.
		/// </summary>
		private void InvokeAbnormalRepairSkill(BattleChara skillInvokedChara, BattleChara defendingChara, BattleAction.ActionDamageInfo actionDamageInfo)
		{
			defendingChara.ClearAbnormalStateAll();
			actionDamageInfo.AddRecoverAbnormalStateInfoAll();
		}
		
		/// <summary>
		/// Buffs apply only when the continue-turn count is positive. Each positive coefficient
		/// adds its own buff to the target, and a take-damage-down buff also removes Weak if it is
		/// present.
		/// </summary>
		private void InvokeBuffSkill(BattleChara skillInvokedChara, BattleChara defendingChara, BattleAction.ActionDamageInfo actionDamageInfo)
		{
			BattleActiveSkillModel skill =  skillInvokedChara.GetActiveSkill();
			
			List<BufInfo> bufInfoList = new List<BufInfo>();
			if (skill.CurrentSkillParam.BufContinueTurn > 0) {
				// 与ダメ上昇
				if (skill.CurrentSkillParam.BufGiveDamageCoeff > 0) {
					bufInfoList.Add(defendingChara.AddBuf(BufID.giveDamageUp,
						skill.CurrentSkillParam.BufGiveDamageCoeff,
						skill.CurrentSkillParam.BufContinueTurn));
				}
				// 被ダメ軽減
				if (skill.CurrentSkillParam.BufTakeDamageCoeff > 0) {
					bufInfoList.Add(defendingChara.AddBuf(BufID.takeDamageDown,
						skill.CurrentSkillParam.BufTakeDamageCoeff,
						skill.CurrentSkillParam.BufContinueTurn));
					// 被ダメ軽減を入れた際に、弱化状態異常は治るはずなので実装
					AbnormalStateID weakStateId = AbnormalStateID.Weak;
					if (defendingChara.IsValidAbnormalState(weakStateId)) {
						defendingChara.ClearAbnormalState(weakStateId);
						actionDamageInfo.AddRecoverAbnormalStateInfo(weakStateId);
					}
				}
			}
			
			// One buff entry is recorded per added buff, after all of them have been applied.
			foreach (BufInfo info in bufInfoList) {
				actionDamageInfo.AddBuffInfo(info);
			}
		}
		
		/// <summary>
		/// The amount is the rate times the target's max gauge, rounded up; a rate of 0.25 with a
		/// max of 90 asks for 23. The value recorded is the one AddSkillGauge returns, not the
		/// requested amount.
		/// </summary>
		private void InvokeRecoverSkillGaugeSkill(BattleChara skillInvokedChara, BattleChara defendingChara, BattleAction.ActionDamageInfo actionDamageInfo)
		{
			BattleActiveSkillModel skill =  skillInvokedChara.GetActiveSkill();
			
			int skillGaugeValue = (int)System.Math.Ceiling(skill.CurrentSkillParam.RecoverSkillGaugeRate * defendingChara.GetMaxSkillGauge());
			int recoveredSkillGaugeValue = defendingChara.AddSkillGauge(skillGaugeValue, this.CWFSpecialEffectReviser);
			
			actionDamageInfo.AddSkillGaugeRecoverBySkill(recoveredSkillGaugeValue);
		}
	}
}
