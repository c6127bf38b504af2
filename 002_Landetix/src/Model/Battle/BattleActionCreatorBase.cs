/*
 * Holds the shared base for action creators and the container that pairs an action with its order
 * of execution. PrioritizeAction stores a priority and a delegate that builds the BattleAction
 * when it is called. BattleActionCreatorBase reaches the organizer's random source, damage
 * calculator, drop aura, target decider and revisers through properties on each access. Its
 * helpers form a damage pipeline: collect defender traits, multiply caused and received
 * coefficients, apply damage with guts, then post-process death, cures, abnormal states and
 * defender gauge. All random rolls draw from the shared Rand, so changing the order of calls
 * changes battle outcomes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Battle
{
	public class ActionOptionParameter
	{
		/// <summary>
		/// Wraps the combo info that is handed to a PrioritizeAction delegate when it runs.
		/// </summary>
		public ActionOptionParameter(ActiveSkillComboInfo comboInfo)
		{
			this.comboInfo = comboInfo;
		}
		public ActiveSkillComboInfo comboInfo{
			get;
			private set;
		}
	}

	/// <summary>
	/// All fields are public and writable; comboInfo is not set by the constructor and stays null
	/// until assigned.
	/// </summary>
	public class PrioritizeAction
	{
		public int priority;
		public Func<ActionOptionParameter,BattleAction> action;
		public bool isSkill;
		public BattleChara actChara;
		public ActiveSkillComboInfo comboInfo;
		public PrioritizeAction(int priority, Func<ActionOptionParameter,BattleAction> action,bool isSkill,BattleChara actChara)
		{
			this.priority = priority;
			this.action = action;
			this.isSkill = isSkill;
			this.actChara = actChara;
		}
	}


	// 単発攻撃アクション生成クラース
	public abstract class BattleActionCreatorBase
	{
		private BattleActionOrganizer organizer;


		public BattleActionCreatorBase(BattleActionOrganizer organizer)
		{
			this.organizer = organizer;
		}

		/// <summary>
		/// Each of these properties reads the organizer on every access, so the organizer and its
		/// members must be ready before any creator method runs.
		/// </summary>
		protected BattleRandom Rand {
			get {
				return organizer.Rand;
			}
		}

		protected Func<bool> CheckAvailableResultCallback {
			get {
				return organizer.CheckAvailableResultCallback;
			}
		}

		protected BattleActionPriorityCalculator ActionPriorityCalcurator {
			get {
				return organizer.ActionPriorityCalcurator;
			}
		}
		protected Damage Damage {
			get {
				return organizer.Damage;
			}
		}
		private DropAura DropAura {
			get {
				return organizer.DropAura;
			}
		}
		protected BattleActionTargetDecider TargetDecider {
			get {
				return organizer.TargetDecider;
			}
		}
		protected BattleResultForEnemeyBattleLog EnemyBattleLog {
			get {
				return this.organizer.BattleLogger.EnemyBattleLog;
			}
		}
		protected CWFSpecialEffectReviser CWFSpecialEffectReviser {
			get {
				return this.organizer.CWFSpecialEffectReviser;
			}
		}

		/// <summary>
		/// Subclasses return a PrioritizeAction whose delegate does the real work later; the unit
		/// arguments are captured for that delegate.
		/// </summary>
		public abstract PrioritizeAction CreateAction(DeploymentInfo act,bool isAttackingSide,OneTurnCharaOrder attackerUnit,OneTurnCharaOrder defenderUnit);



		/// <summary>
		/// Returns null without side effects when the result callback is true or the actor is dead;
		/// OnAbnormalActionExecuted is called only once an action has actually been built.
		/// </summary>
		protected BattleAction InvokeAbnormalStateSpecialAction( BattleChara actingChara,BattleSpecialActionModel specialActionModel){
			// 処理時に戦闘不能になるキャラが出ていた場合、処理をリターンする
			if (CheckAvailableResultCallback ()) {
				return null;
			}
			// 死んでいたらシステム的にここまでこない
			if (!actingChara.IsAlive ()) {
				return null;
			}
			if (specialActionModel == null) {
				throw new Exception ("abnormalState specialActionModel is null.");
			}
			var specialAction = new BattleAction (actingChara);

			specialAction.SetSpecialActionModel (specialActionModel);

			actingChara.OnAbnormalActionExecuted();

			return specialAction;
		}

		protected int GetDropSkillGauge(TargetType targetType, bool hasTargetDied)
		{
			// The drop amount comes from DropAura and uses a random draw from Rand.
			return this.DropAura.CalcDropValue(targetType, hasTargetDied, Rand);
		}



		/// <summary>
		/// Two rolls are made in order. The first tests the chance: for a base probability of 0.3
		/// and an attacker bonus of 0.1, a Rand.value of 0.45 fails because it is at least 0.4. The
		/// second tests resistance against the defender's resist value. isResisted becomes true
		/// only when the resist succeeds and the defender does not already have that state.
		/// </summary>
		protected bool LotAddAbnormalState(AbnormalStateID abnormalStateID, float probability, BattleChara attackingChara, BattleChara defendingChara, BattleAction.ActionDamageInfo actionDamageInfo, out bool isResisted)
		{
			isResisted = false;
			// 与アビ付与
			probability += attackingChara.GetAdditionalAbnormalCausing();

			if (Rand.value >= probability) {
				// 状態異常付与確率から外れた
				return false;
			}

			// 対象側の状態異常無効化率の最小値は100%：ランダム範囲0－100を超えたらレジスト成功
			int random = (int)defendingChara.GetResistsValue( abnormalStateID );
			// The tolerance effect is recorded before the resist roll, so it appears in the damage
			// info whether or not the resist succeeds.
			defendingChara.CharacterTypeReviser.AddCharacterTypeEffectDef(actionDamageInfo, defendingChara.CharacterTypeReviser.LastInvokedEffectIdAbnormalStateTolerance);
			// With a resist value of 30, a draw of 25 resists and a draw of 31 lets the state
			// through.
			if (Rand.Range(1, 101) <= random)
			{
				// 状態異常耐性レジストによる状態異常付与失敗を記録
				// 状態異常耐性は本来防御側ステータスだが、挙動にアビ・コミュ抜けがあったのでパラメータ取得関数を共通化
				if (!defendingChara.IsValidAbnormalState( abnormalStateID )) {
					actionDamageInfo.AddResistAbnormalState (abnormalStateID);
					isResisted = true;
				}

				// A resisted roll returns false whether or not it was recorded as resisted.
				return false;
			}

			// Applies the state to the character first, then records it in the damage info, which
			// also removes it from that info's cured and resisted lists.
			defendingChara.AddAbnormalState(abnormalStateID);
			actionDamageInfo.AddGiveAbnormalStateInfo(abnormalStateID);

			// 弱体化だったら被ダメージ減少を解除
			if (abnormalStateID == AbnormalStateID.Weak)
			{
				// Weak removes an active takeDamageDown buff and records the removal in the same
				// damage info.
				BufID clearBufID = BufID.takeDamageDown;
				if (defendingChara.IsValidBuf(clearBufID))
				{
					defendingChara.ClearBuf(clearBufID);
					actionDamageInfo.AddClearedBuff(clearBufID);
				}
			}

			return true;
		}

		/// <summary>
		/// 防御側とダメージ補正条件、発動条件を満たすTraitBattleParameterを抽出する
		/// </summary>
		/// <returns>The defender trait attribute checked parameters.</returns>
		/// <param name="attackingChara">Attacking chara.</param>
		/// <param name="defendingChara">Defending chara.</param>
		protected List<TraitBattleParameter> LotDefenderTraitAttributeCheckedParams( BattleChara attackingChara, BattleChara defendingChara )
		{
			// --- 特性による被ダメージ減少を取得 ---
			var defenderAvailableParams = defendingChara.BattleParameterReviser.GetAvailableParameters (TraitInvocationType.Defense, BattleActionType.None, TraitBattleParamData.ParamTargetValidType.ValidOnAttack);
			// The defender's defense-time parameters are filtered against the attacker's
			// attributes, so the same defender can yield different lists against different
			// attackers.
			var defenderAttributeCheckedParams = TraitBattleParameterReviser.GetAttributeCheckedParameters (defenderAvailableParams, attackingChara);
			return defenderAttributeCheckedParams;
		}

		/// <summary>
		/// 与ダメージ補正条件と発動条件を満たすTraitBattleParameterから与ダメージ補正を発動し、与ダメージ補正値を返す
		/// </summary>
		/// <returns>deal damage coefficient</returns>
		/// <param name="battleAction">Battle action.</param>
		/// <param name="attackingChara">Attacking chara.</param>
		/// <param name="attackerTraitAttributeCheckedParams">Attacker trait attribute checked parameters.</param>
		protected float ApplyCausedDamageCoeff( BattleAction battleAction, BattleChara attackingChara, List<TraitBattleParameter> attackerTraitAttributeCheckedParams )
		{
			List<TraitBattleParameter> activatedAttackerParams;
			// Only the parameters the reviser reports as activated are credited to the action's
			// actor list.
			var causedDamageCoeff = attackingChara.BattleParameterReviser.GetCausedDamageCoeff (attackerTraitAttributeCheckedParams, out activatedAttackerParams);
			battleAction.AddBattleParametersOfActor (activatedAttackerParams);
			return causedDamageCoeff;
		}

		protected float ApplyReceivedDamageCoeff( BattleAction.ActionDamageInfo actionDamageInfo, BattleChara defendingChara, List<TraitBattleParameter> defenderTraitAttributeCheckedParams )
		{
			List<TraitBattleParameter> activatedDefenderParams;
			// Activated defender parameters are credited to this hit's damage info, not to the
			// action.
			var receivedDamageCoeff = defendingChara.BattleParameterReviser.GetReceivedDamageCoeff( defenderTraitAttributeCheckedParams, out activatedDefenderParams);
			actionDamageInfo.AddBattleParametersOfReceiver (activatedDefenderParams);
			return receivedDamageCoeff;
		}

		protected void ApplyDamage( DamageSpec damageSpec, DamageType damageType, BattleAction.ActionDamageInfo actionDamageInfo, TargetType attackTargetType,  BattleChara attackingChara, List<TraitBattleParameter> attackerTraitAttributeCheckedParams, BattleChara defendingChara, List<TraitBattleParameter> defenderTraitAttributeCheckedParams)
		{
			TraitBattleParameter gutsParameter;
			int gutsAmount;
			// Guts can cap the HP loss. In that case the reported damage becomes the guts amount
			// and the original value is kept in damageWithoutGuts, so PostProcessDamage still
			// treats the hit as damaging even if the capped amount is 0.
			defendingChara.SubtractHpWithGuts(damageSpec.damage, defenderTraitAttributeCheckedParams, out gutsParameter, out gutsAmount);
			if (gutsParameter != null) {
				damageSpec.damageWithoutGuts = damageSpec.damage;
				damageSpec.damage = gutsAmount;
				actionDamageInfo.AddBattleParameterOfReceiver (gutsParameter);
			}

			// skillゲージ奪取
			int dropSkillGauge = GetDropSkillGauge(attackTargetType, !defendingChara.IsAlive());

			bool isAlive = defendingChara.IsAlive();
			// maxHpDec is 0 for a surviving target and the defender's additional max HP on death.
			actionDamageInfo.AddDamageInfo(damageType, damageSpec.damage,damageSpec.matchType, dropSkillGauge, !isAlive, (uint)(isAlive ? 0 : (int)defendingChara.GetHpMaxAdditional()));
		}

		/// <summary>
		/// Must run after ApplyDamage, because it reads the defender's alive state and the damage
		/// values that ApplyDamage set.
		/// </summary>
		protected void PostProcessDamage(BattleAction battleAction, BattleAction.ActionDamageInfo actionDamageInfo, DamageSpec damageSpec, BattleChara attackingChara, List<TraitBattleParameter> attackerTraitAttributeCheckedParams, BattleChara defendingChara, List<TraitBattleParameter> defenderTraitAttributeCheckedParams){
			// 戦闘不能になったら対象ユニットのキャラクタータイプ効果を更新し直す
			if( defendingChara.IsAlive() == false )
			{
				// On death the defender's unit refreshes its character-type effects; a surviving
				// defender instead checks its cure condition against the attacker.
				defendingChara.ParentUnit.UpdateCharacterTypeUnitReviser(false);
			}
			// 戦闘不能でなければ自分が与えたダメージによる状態異常回復を確認
			// （ダメージを受けていなくても発動条件を満たすと実行）
			else
			{
				defendingChara.CharacterTypeReviser.CheckSatisfyCureCondition(attackingChara);
			}

			//状態異常被ダメージ回復
			if (damageSpec.damage > 0 || damageSpec.damageWithoutGuts > 0) {
				List<AbnormalStateID> curedAbnormalStates = defendingChara.CheckCuredAbnormalStateOnDamage (Rand);
				if (curedAbnormalStates.Count > 0) {
					actionDamageInfo.AddRecoverAbnormalStateInfo (curedAbnormalStates [0]);
				}
			}

			// 状態異常付与system
			TraitParameterAddAbnormalState (battleAction, 	attackingChara,defendingChara, attackerTraitAttributeCheckedParams,actionDamageInfo);

			// --- 特性による被ダメージACT増加を発動 ---
			TraitAddSkillGaugeForDefender(actionDamageInfo, defendingChara, defenderTraitAttributeCheckedParams);
		}


		protected void TraitParameterAddAbnormalState(BattleAction battleAction, BattleChara attackingChara,BattleChara defendingChara, List<TraitBattleParameter> attackerTraitAttributeCheckedParams, BattleAction.ActionDamageInfo actionDamageInfo)
		{
			// Once a state has been given in this call, later parameters skip it, so each state is
			// rolled until it lands at most once. Rolls for other states continue after a success.
			var alreadyActivatedStateIDs = new HashSet<AbnormalStateID> ();
			foreach (var attackerParam in attackerTraitAttributeCheckedParams) {
				// 与えられた状態異常が発動するのは1つの抽出済み特性につき、状態異常1つのみ
				var probabilities = attackingChara.BattleParameterReviser.GetAbnormalStateProbabilities (attackerParam);
				for (int i = 0; i < probabilities.Length; i++) {
					if (probabilities [i] <= 0) {
						continue;
					}

					// Array index i stands for AbnormalStateID value i + 1, so index 0 rolls state
					// 1.
					var abnormalState = (AbnormalStateID)(i + 1);

					if (alreadyActivatedStateIDs.Contains (abnormalState)) {
						continue;
					}

					bool isResisted;
					bool addSuccessed = LotAddAbnormalState (abnormalState, probabilities [i], 
						attackingChara,defendingChara, actionDamageInfo, out isResisted);
					// The parameter is credited to the actor when the state lands or is recorded
					// as resisted, but not on a plain miss of the chance roll.
					if (addSuccessed) {
						battleAction.AddBattleParameterOfActor (attackerParam);
						alreadyActivatedStateIDs.Add (abnormalState);
					} else if (isResisted) {
						battleAction.AddBattleParameterOfActor (attackerParam);
					}
				}
			}
		}

		protected void TraitAddSkillGaugeForAttacker(BattleAction battleAction, BattleChara attackingChara, List<TraitBattleParameter> attackingCharaTraitAttributeCheckedParams)
		{
			BattleChara chara = attackingChara;
			// Nothing is added when the gauge is already full or the character has no active
			// skill.
			if (chara.IsSkillGaugeMax() || chara.HasActiveSkill() == false) {
				return;
			}
			List<TraitBattleParameter> triggeredParamList;
			float sklilActBonus = chara.BattleParameterReviser.GetAddSkillGaugeRatio (attackingCharaTraitAttributeCheckedParams, out triggeredParamList);
			// With a max gauge of 1000 and a ratio of 0.15 this gives 150; a negative ratio is
			// clamped to 0.
			int plusSkillPoint = Math.Max (0, (int)(chara.GetMaxSkillGauge () * sklilActBonus));
			// スキル獲得用BattleParameterがあり、獲得スキルポイントが0以上だったら計算
			if (plusSkillPoint > 0 && triggeredParamList != null && triggeredParamList.Count > 0) {
				// Adds the amount that AddSkillGauge returns, which is not necessarily the
				// requested plusSkillPoint.
				battleAction.TraitAddedSkillGauge += chara.AddSkillGauge (plusSkillPoint, this.CWFSpecialEffectReviser);
				battleAction.AddBattleParametersOfActor (triggeredParamList);
			}
		}

		protected void TraitAddSkillGaugeForDefender(BattleAction.ActionDamageInfo actionDamageInfo, BattleChara defendingChara, List<TraitBattleParameter> defendingCharaTraitAttributeCheckedParams)
		{
			BattleChara chara = defendingChara;
			if (chara.IsSkillGaugeMax() || chara.HasActiveSkill() == false) {
				return;
			}
			List<TraitBattleParameter> triggeredParamList;
			float sklilActBonus = chara.BattleParameterReviser.GetAddSkillGaugeRatio (defendingCharaTraitAttributeCheckedParams, out triggeredParamList);
			int plusSkillPoint = Math.Max (0, (int)(chara.GetMaxSkillGauge () * sklilActBonus));
			// スキル獲得用BattleParameterがあり、獲得スキルポイントが0以上だったらスキルACT増加計算
			if (plusSkillPoint > 0 && triggeredParamList != null && triggeredParamList.Count > 0) {
				// Same calculation as on the attacker side, but the gain and the triggered
				// parameters go on this hit's damage info.
				actionDamageInfo.TraitAddedSkillGauge += chara.AddSkillGauge (plusSkillPoint, this.CWFSpecialEffectReviser);
				actionDamageInfo.AddBattleParametersOfReceiver (triggeredParamList);
			}
		}
	}
}
