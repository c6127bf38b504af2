/*
 * Decides each turn how the Side B unit is deployed and which of its characters invoke skills.
 * DeployCharacters first places living characters into OneTurnCharaOrder, then reads the deployed
 * orders that can attack to set IsInvokeSkill, so positions must be decided before actions.
 * Battles flagged IsAnotherPlayerBattleType use random placement and the observing skill invoker.
 * Other battles keep front-line characters in place and ask each character's master AI.
 */
using System;
using System.Collections.Generic;

namespace Landetix.Model.Battle
{
	/// ユニットが攻撃する場合の敵選択、配置、スキル発動状態を決定するAIロジック.
	public class BattleUnitAI
	{
		private BattleRandom rand;

		public BattleUnitAI(BattleRandom rand) {
			this.rand = rand;
		}

		public BattleUnitAI() {
			rand = new BattleRandom (-1);
		}

		public BattleUnitAI Clone() {
			BattleUnitAI clonedUnitAI = new BattleUnitAI (rand);
			return clonedUnitAI;
		}
		
		/// WARNING 待機位置に移動しているキャラは二重配置になってしまう.
		public void DeployCharacters (Battle battle, OneTurnCharaOrder oneTurnCharaOrder)
		{
			BattleUnitModel unit = battle.GetUnit (Side.B);
			List<BattleChara> livingCharacters = unit.GetAliveCharas ();
			DecidePositions (battle, oneTurnCharaOrder, livingCharacters);
			// Passes the living count taken before deployment, which DecideActionsDefault copies
			// into every BattleAIRequirement.
			DecideActions (battle, oneTurnCharaOrder, (uint)livingCharacters.Count);
		}

		/// 味方にキャラの配置位置(陣形)を教える.
		private void DecidePositions (
			Battle battle,
			OneTurnCharaOrder oneTurnCharaOrder, 
			List<BattleChara> livingCharacters)
		{
			if (battle.IsAnotherPlayerBattleType) {
				DecidePositionsForAnotherPlayer (oneTurnCharaOrder, livingCharacters, rand);
			} else {
				DecidePositionsDefault (oneTurnCharaOrder, livingCharacters);
			}
		}

		/// 他プレイヤー戦AIの配置位置決定.
		/// ランダムにキャラクターの配置位置を決定する.
		private void DecidePositionsForAnotherPlayer (
			OneTurnCharaOrder oneTurnCharaOrder, 
			List<BattleChara> livingCharacters,
			BattleRandom rand)
		{
			oneTurnCharaOrder.Clear (null);
			
			List<BattleChara> orderedCharacters = new List<BattleChara> (livingCharacters);
			
			// 要素をランダムに入れ替える.
			for (int order = 0; order < orderedCharacters.Count; order++) {
				int anotherIndex = rand.Range (0, orderedCharacters.Count);
				BattleChara temp = orderedCharacters [order];
				orderedCharacters [order] = orderedCharacters [anotherIndex];
				orderedCharacters [anotherIndex] = temp;
			}
			
			// Characters at or below 40% HP are sorted after healthier ones, so they take free
			// positions last.
			orderedCharacters.Sort (delegate(BattleChara x, BattleChara y)
			{
				bool isXNotHpDangerous = (x.GetHpRate() > 0.4f);
				bool isYNotHpDangerous = (y.GetHpRate() > 0.4f);
				if (!isXNotHpDangerous && isYNotHpDangerous) {
					return 1;
				} else {
					return -1;
				}
			});
			
			foreach (BattleChara chara in orderedCharacters) {
				oneTurnCharaOrder.DeployToFreePosition (chara, 0, 4);
			}
		}

		/// デフォルトAIの配置位置決定.
		/// 生存キャラクターと配置特性を利用し、キャラクターの配置位置を決定する.
		private void DecidePositionsDefault (
			OneTurnCharaOrder oneTurnCharaOrder, 
			List<BattleChara> livingCharacters)
		{
			// The predicate selects deployments whose character is no longer alive.
			oneTurnCharaOrder.Clear (delegate(DeploymentInfo n)
			{
				return (!n.Chara.IsAlive());
			});
				
			List<BattleChara> orderedCharacters = new List<BattleChara> (livingCharacters);
			// Sorts by slot, then moves the leader to the front so it gets first claim on position
			// 1.
			orderedCharacters.Sort (delegate(BattleChara a, BattleChara b) {
				if (a == b) {
					return 0;
				}
				return a.SlotID - b.SlotID;
			});
			
			BattleChara leader = orderedCharacters.Find (delegate(BattleChara x) {
				return x.IsLeader ();
			});
			if (leader != null) {
				orderedCharacters.Remove (leader);
				orderedCharacters.Insert (0, leader);
			}

			foreach (BattleChara chara in orderedCharacters) {
				if (oneTurnCharaOrder.IsDeployed (chara)) {
					DeploymentInfo info = oneTurnCharaOrder.Find (chara);
					// A character already deployed in front is redeployed at its own position
					// index. Others fall through to the leader rule or to the first free position.
					if (DeploymentInfo.IsInFront (info)) {
						oneTurnCharaOrder.Deploy (chara, chara.GetPositionIndex ());
						continue;
					}
				}
				if (chara.IsLeader () && oneTurnCharaOrder.IsPositionEmpty (1)) {
					oneTurnCharaOrder.Deploy (chara, 1);
					continue;
				}
				oneTurnCharaOrder.DeployToFreePosition (chara, 0, 4);
			}
		}

		/// 味方にキャラの戦闘時の行動を教える.
		private void DecideActions (Battle battle, OneTurnCharaOrder oneTurnCharaOrder, uint livingCharaNum)
		{
			if (battle.IsAnotherPlayerBattleType) {
				DecideActionsAnotherPlayer (battle, oneTurnCharaOrder);
			} else {
				DecideActionsDefault (oneTurnCharaOrder, battle.TurnCount, livingCharaNum, rand);
			}
		}

		/// 他プレイヤー戦AIの行動決定.
		/// 敵味方共に交戦状態のキャラクターにスキル発動権を与える.
		private void DecideActionsAnotherPlayer (Battle battle, OneTurnCharaOrder oneTurnCharaOrder)
		{
			List<DeploymentInfo> activeCharaOrders = oneTurnCharaOrder.FindAll (Battle.AbleToAttack);
			// A new ObservingBattleSkillInvoker per call. It refuses characters that cannot use
			// their skill and HP-recovering skills on turn 0.
			AutoBattleSkillInvoker autoSkillInvoker = new ObservingBattleSkillInvoker ();
			foreach (DeploymentInfo charaOrder in activeCharaOrders) {
				charaOrder.IsInvokeSkill = autoSkillInvoker.IsUseSkill (charaOrder.Chara, battle);
			}
		}
		
		/// デフォルトAIの行動決定.
		/// マスターAIで行動条件が満たされるAIを探し、スキル発動権を与える.
		private void DecideActionsDefault (OneTurnCharaOrder oneTurnCharaOrder, uint turnCount, uint livingCharaNum, BattleRandom rand)
		{
			List<DeploymentInfo> activeCharaOrders = oneTurnCharaOrder.FindAll (Battle.AbleToAttack);
			foreach (DeploymentInfo charaOrder in activeCharaOrders) {
				// Remaining HP as a truncated percentage, e.g. 37 of 120 HP gives 30.
				uint lifeRatio = (uint)(charaOrder.Chara.GetHp () * 100 / charaOrder.Chara.GetHpMax ());
				bool hasSealState = charaOrder.Chara.GetCurrentAbnormalState ().Contains (Character.Trait.AbnormalStateID.Seal);
				BattleAIRequirement requirement = new BattleAIRequirement (turnCount, lifeRatio, livingCharaNum, hasSealState);
				BattleAIActionType prepareActionType = charaOrder.Chara.PrepareNextAIAction (requirement, rand);
				// Only ActiveSkill grants the skill, while NormalAttack and SpecialAction clear
				// it. Any other action type leaves IsInvokeSkill unchanged.
				switch (prepareActionType) {
				case BattleAIActionType.NormalAttack:
					charaOrder.IsInvokeSkill = false;
					break;
				case BattleAIActionType.ActiveSkill:
					charaOrder.IsInvokeSkill = true;
					break;
				case BattleAIActionType.SpecialAction:
					charaOrder.IsInvokeSkill = false;
					break;
				}
			}
		}
	}
}
