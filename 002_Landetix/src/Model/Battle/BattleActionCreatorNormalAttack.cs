/*
 * Builds the normal attack. CreateAction computes a priority with the NormalAttack action type and
 * stores a delegate that either runs an abnormal-state special action or calls AttackNormal.
 * AttackNormal picks exactly one Opposite1 target, gathers the attacker's trait parameters once,
 * then calls AttackNormalMain once per continuous-attack coefficient, each call creating its own
 * damage info. The attacker's trait gauge bonus is applied once if any hit landed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Landetix.Model.Character;
using Landetix.Dao.MasterData;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Battle
{
	public class BattleActionCreatorNormalAttack:BattleActionCreatorBase
	{
		public BattleActionCreatorNormalAttack(BattleActionOrganizer organizer):base(organizer)
		{
		}

		public override PrioritizeAction CreateAction(DeploymentInfo act, bool isAttackingSide, OneTurnCharaOrder attackerUnit,OneTurnCharaOrder defenderUnit)
		{
			var actChara = act.Chara;
			// The priority uses the NormalAttack action type, while the AI special creator uses
			// the action's invoke timing in the same position.
			var priority = ActionPriorityCalcurator.CalcPriority((int)BattleActionType.NormalAttack, isAttackingSide, act.PositionIndex, actChara);
			var priorityAction = new PrioritizeAction(priority, delegate(ActionOptionParameter actionOptionParameter) {
				BattleSpecialActionModel abnormalSpecialActionModel;
				if(actChara.IsDisableActionByAbnormalState( out abnormalSpecialActionModel,Rand)){
					if(abnormalSpecialActionModel != null){
						return InvokeAbnormalStateSpecialAction( actChara, abnormalSpecialActionModel);
					}
					return null;
				}
				return AttackNormal(actChara,defenderUnit);
			},false,actChara);
			return priorityAction;
		}

		private BattleAction AttackNormal(BattleChara attackingChara, OneTurnCharaOrder defendingUnit)
		{
			// 処理時に戦闘不能になるキャラが出ていた場合、処理をリターンする
			if (CheckAvailableResultCallback()) {
				return null;
			}
			// 死んでいたらシステム的にここまでこない
			if (!attackingChara.IsAlive()) {
				return null;
			}
			var normalAttackAction = new BattleAction(attackingChara);

			var attackerTargetChara = TargetDecider.GetTargetCharaList( attackingChara.GetPositionIndex(),null,defendingUnit,TargetType.Opposite1);
			// No live target means null is returned and the BattleAction created above is dropped,
			// so nothing is recorded.
			if (attackerTargetChara.Count == 0) {	//　対象が無い場合は攻撃に失敗して終了
				return null;
			}
			else if (attackerTargetChara.Count != 1) {
				throw new Exception ("you can choose only one target for normal attack.");
			}
			// TargetDecider.GetTargetCharaList( attackingChara.GetPositionIndex(),defendingUnit,TargetType.Front_1) で
			// 死んだキャラをターゲットに含めないので通常起こりえない
			var defendChara = attackerTargetChara [0];
			if (!defendChara.IsAlive ()) {
				throw new Exception ("dead chara["+defendChara.GetId()+"] is going to be attacked by chara["+attackingChara.GetId()+"]");
			}

			// 攻撃側の特性ダメージ上昇を取得(DamageSpecによる増減算に影響するためdamageSpec取得前に実施)
			var attackerAvailableParams = attackingChara.BattleParameterReviser.GetAvailableParameters (TraitInvocationType.Attack, BattleActionType.NormalAttack, TraitBattleParamData.ParamTargetValidType.ValidOnAttack);
			var attackerAttributeCheckedParams = TraitBattleParameterReviser.GetAttributeCheckedParameters (attackerAvailableParams,defendChara);
			List<TraitBattleParameter> activatedAttackerParams;
			var continuousAttackDamageCoeffs = attackingChara.BattleParameterReviser.GetContinuousAttackDamageCoeffs (attackerAttributeCheckedParams, out activatedAttackerParams);
			normalAttackAction.AddBattleParametersOfActor(activatedAttackerParams);
			// With no continuous-attack coefficients, the list is replaced by a single 1, giving
			// one ordinary hit.
			if (continuousAttackDamageCoeffs == null || continuousAttackDamageCoeffs.Count == 0) {
				continuousAttackDamageCoeffs = new List<float> ();
				continuousAttackDamageCoeffs.Add (1f);
			}
			bool attackSuccessed = false;
			// Every coefficient is tried even after the target dies; AttackNormalMain returns
			// false for a dead target, so later hits add no damage info.
			for( int i = 0; i < continuousAttackDamageCoeffs.Count; i ++ ){
				if (AttackNormalMain (normalAttackAction, attackingChara, defendChara, attackerAttributeCheckedParams, continuousAttackDamageCoeffs [i])) {
					attackSuccessed = true;
				}
			}
			// ACT増加は1回の通常攻撃スキルにつき1回のみ
			if (attackSuccessed) {
				// Receives attackerAvailableParams, the list before the attribute check, rather
				// than the checked list used for the hits.
				TraitAddSkillGaugeForAttacker (normalAttackAction, attackingChara, attackerAvailableParams);
			}

			return normalAttackAction;
		}

		// continuousAttackDamageCoeff:連続攻撃一回あたりの与ダメージ補正
		private bool AttackNormalMain( BattleAction normalAttackAction, BattleChara attackingChara, BattleChara defendingChara, List<TraitBattleParameter> attackerAttributeCheckedParams, float continuousAttackDamageCoeff = 1f )
		{
			if (!defendingChara.IsAlive ()) {
				return false;
			}
			// The damage info is created first so that receiver parameters and effect IDs can be
			// recorded on it while the coefficients are computed.
			var _actionDamageInfo = normalAttackAction.CreateDamageInfo(defendingChara);

			// 与えるダメージ量を取得
			DamageSpec damageSpec = this.Damage.GetDamageValue(attackingChara.GetAtk(defendingChara,CWFSpecialEffectReviser), defendingChara.GetDef(attackingChara,CWFSpecialEffectReviser), attackingChara.GetHp(), attackingChara.GetHpMax(), attackingChara.GetAttribute(), defendingChara.GetAttribute(), attackingChara.GetSide());

			// The product of all factors scales the base damage. For example, give 1.2, take 1.0,
			// caused 1.1, received 0.9, continuous 0.5 and reduction 0.2 give 1.2 × 1.1 × 0.9 ×
			// 0.5 × 0.8 = 0.4752, so 1000 base damage becomes 475.
			float causedDamageCoeff = 1f;
			// 与ダメージ補正////////////////
			causedDamageCoeff *= attackingChara.GetGiveDamageCoeff();
			causedDamageCoeff *= defendingChara.GetTakeDamageCoeff();

			// 被ダメージを取得
			var defenderAttributeCheckedParams = LotDefenderTraitAttributeCheckedParams (attackingChara, defendingChara);
			// TBPaを適用した与ダメージ補正
			causedDamageCoeff *= ApplyCausedDamageCoeff (normalAttackAction, attackingChara, attackerAttributeCheckedParams);
			// TBPaを適用した被ダメージ補正
			causedDamageCoeff *= ApplyReceivedDamageCoeff (_actionDamageInfo, defendingChara, defenderAttributeCheckedParams);
			// 連続攻撃一回あたりの与ダメージ補正
			causedDamageCoeff *= continuousAttackDamageCoeff;

			// キャラクタータイプによる被ダメージ減少補正////////////////
			var defenderSideCharacterType = defendingChara.CharacterTypeReviser;
			var atkCharaTypeReductionCoeff = defenderSideCharacterType.GetDamageReductionCoeff (attackingChara);
			// Clamped at 0, so a reduction above 1 zeroes the damage instead of making it
			// negative.
			var finalAtkPowerCoef = Math.Max (1 - atkCharaTypeReductionCoeff, 0f);
			causedDamageCoeff *= finalAtkPowerCoef;

			// キャラクタータイプによる与ダメージ効果を記録に反映
			attackingChara.CharacterTypeReviser.AddCharacterTypeEffectAtk(_actionDamageInfo, attackingChara.CharacterTypeReviser.LastInvokedEffectIdAtk);

			// キャラクタータイプによる被ダメージ効果を記録に反映
			defenderSideCharacterType.AddCharacterTypeEffectDef(_actionDamageInfo, defenderSideCharacterType.LastInvokedEffectIdDef);
			// キャラクタータイプによる被ダメージ減少効果を記録に反映
			defenderSideCharacterType.AddCharacterTypeEffectDef(_actionDamageInfo, defenderSideCharacterType.LastInvokedEffectIdDamageReduction);

			// The cast truncates toward zero, which drops the fractional part.
			damageSpec.damage = (int)( damageSpec.damage * causedDamageCoeff );
			// ダメージを決定して相手を攻撃
			ApplyDamage(damageSpec, DamageType.PhysicalDamage, _actionDamageInfo, TargetType.Opposite1, attackingChara, attackerAttributeCheckedParams, defendingChara, defenderAttributeCheckedParams);

			PostProcessDamage (normalAttackAction, _actionDamageInfo, damageSpec, attackingChara, attackerAttributeCheckedParams, defendingChara, defenderAttributeCheckedParams);
			// Returns true for any hit that started against a live target, even if the final
			// damage is 0.
			return true;
		}
	}
}
