/*
 * Owns the battle services shared by one battle: the random source, target decider, priority
 * calculator, damage calculator, drop aura and stop callback. It also owns the three action
 * creators, which are built with this organizer. CreateActionList turns one side's attack-ready
 * characters into prioritized actions. An AI character set to a special action gets one special
 * action. A skill user gets a skill action, plus a normal attack when the skill says so. Every
 * other character gets a normal attack.
 */
using Landetix.Dao.MasterData;
using System.Collections.Generic;

namespace Landetix.Model.Battle
{
	// 新しい抽象化方針
	// ・Creatorで「順序付きの行動」のカタマリオブジェクトを作成する
	// ・バトルループにおいて、Creatorに従って順にアクションからダメージ情報を生成し、それを反映させる
	// ・結果としてアクション履歴を取得する
	// ・1つのアクションでは、「たったひとつの行動履歴」をもって返還する
	public class BattleActionOrganizer
	{
		public BattleRandom Rand {get; private set;}
		public BattleLogger BattleLogger {get; private set;}
		public BattleActionTargetDecider TargetDecider {get; private set;}
		public BattleActionPriorityCalculator ActionPriorityCalcurator {get; private set;}
		public DropAura DropAura {get; private set;}
		public Damage Damage {get; private set;}
		public System.Func<bool> CheckAvailableResultCallback {get; private set;}
		public bool IsAnotherPlayerBattleType {get; private set;}
		public uint SpecialFeatureFirstAttackProb {get; private set;}
		/// <summary>
		/// This is the only property with a public setter, so it can be assigned after
		/// construction.
		/// </summary>
		public CWFSpecialEffectReviser CWFSpecialEffectReviser {get; set;}
		
		private BattleActionCreatorAISpecial specialActionCreator;
		private BattleActionCreatorSkill skillActionCreator;
		private BattleActionCreatorNormalAttack normalActionCreator;
		
		/// <summary>
		/// The same BattleRandom instance goes to the target decider, the priority calculator and
		/// the damage calculator, so all their rolls draw from one sequence. The creators are built
		/// after these services.
		/// </summary>
		public BattleActionOrganizer(BattleType battleType, BattleRandom rand
			, System.Func<bool> checkAvailableResultCallback
			, bool isAnotherPlayerBattleType
			, uint specialFeatureFirstAttackProb
			, uint battlePowerNum
			, BattleLogger battleLogger
			)
		{
			this.Rand = rand;
			this.BattleLogger = battleLogger;
			this.CheckAvailableResultCallback = checkAvailableResultCallback;
			this.IsAnotherPlayerBattleType = isAnotherPlayerBattleType;
			this.SpecialFeatureFirstAttackProb = specialFeatureFirstAttackProb;
			this.BattleLogger = battleLogger;
			
			TargetDecider = new BattleActionTargetDecider(rand);
			ActionPriorityCalcurator = new BattleActionPriorityCalculator(IsAnotherPlayerBattleType, rand, SpecialFeatureFirstAttackProb);
			DropAura = new DropAura(battleType);
			this.Damage = Landetix.Model.Battle.Damage.Build(rand, battlePowerNum);
			
			specialActionCreator = new BattleActionCreatorAISpecial(this);
			skillActionCreator = new BattleActionCreatorSkill(this);
			normalActionCreator = new BattleActionCreatorNormalAttack(this);
		}
		
		public List<PrioritizeAction> CreateActionList(bool isAttackingSide
			, OneTurnCharaOrder attackerUnit
			, OneTurnCharaOrder defenderUnit
			)
		{
			List<PrioritizeAction> actCreaterList = new List<PrioritizeAction>();
			
			// Both sides must have a living front character; otherwise this throws instead of
			// returning an empty list.
			if (!attackerUnit.IsAlive(DeploymentInfo.IsInFront))
			{
				throw new System.Exception("No alive charas in attacking charas!");
			}

			if (!defenderUnit.IsAlive(DeploymentInfo.IsInFront))
			{
				throw new System.Exception("No alive charas in defending charas!");
			}
			
			// generate attacker pri list
			List<DeploymentInfo> attackerDeploymentInfoList = attackerUnit.FindAll(Battle.AbleToAttack);
			foreach (DeploymentInfo attackerDeploymentInfo in attackerDeploymentInfoList) 
			{
				actCreaterList.AddRange(GetSubCreater(attackerDeploymentInfo, isAttackingSide, attackerUnit, defenderUnit));
			}
			
			return actCreaterList;
		}
		
		private List<PrioritizeAction> GetSubCreater(DeploymentInfo act
			, bool isAttackingSide
			, OneTurnCharaOrder attackerUnit
			, OneTurnCharaOrder defenderUnit
			)
		{
			List<PrioritizeAction> pList = new List<PrioritizeAction>();
			
			// aiが自分を操作している際に、専用行動かどうか判定
			BattleChara actChara = act.Chara;
			if (actChara.IsAIDriven() && actChara.GetAIAction().AIActionType == BattleAIActionType.SpecialAction) {
				pList.Add(specialActionCreator.CreateAction(act, isAttackingSide, attackerUnit, defenderUnit));
			} else {
				// When DoseDoNormalAttack is set, one character yields two entries, the skill
				// first and then the normal attack, each with its own priority.
				if (act.IsInvokeSkill) {
					BattleActiveSkillParam skillParam = actChara.GetActiveSkill().CurrentSkillParam;
					pList.Add(skillActionCreator.CreateAction(act, isAttackingSide, attackerUnit, defenderUnit));
					if (skillParam.DoseDoNormalAttack) {
						pList.Add(normalActionCreator.CreateAction(act, isAttackingSide, attackerUnit, defenderUnit));
					}
				} else {
					pList.Add(normalActionCreator.CreateAction(act, isAttackingSide, attackerUnit, defenderUnit));
				}
			}
			
			return pList;
		}
	}
}
