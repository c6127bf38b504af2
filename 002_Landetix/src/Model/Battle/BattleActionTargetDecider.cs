/*
 * Chooses the characters an action affects. Whole-party targets take every living member of the
 * acting unit. The repeated-damage types pick one random living front enemy. The remaining types
 * sort living front characters by distance from the acting slot and take the nearest one or three:
 * enemies for Opposite types and allies for Fellow types. Any other type gives an empty list.
 */
using Landetix.Dao.MasterData;
using System.Collections.Generic;

namespace Landetix.Model.Battle
{
	// - 対象の選定に責任を持つ。
	public class BattleActionTargetDecider
	{
		private BattleRandom Rand;
		
		public BattleActionTargetDecider(BattleRandom rand)
		{
			Rand = rand;
		}

		public static bool AbleToBeTarget(DeploymentInfo info) {
			return DeploymentInfo.IsInFront(info) && info.Chara.IsAlive();
		}
		
		/// <summary>
		/// Sorts by distance from faceIndex, then by lower position. With faceIndex 2, positions 1,
		/// 2, 3 and 4 sort as 2, 1, 3, 4.
		/// </summary>
		public static int TargetOrder(DeploymentInfo a, DeploymentInfo b, int faceIndex) {
			int posAIndexDiff = System.Math.Abs(a.PositionIndex - faceIndex);
			int posBIndexDiff = System.Math.Abs(b.PositionIndex - faceIndex);
			if (posAIndexDiff != posBIndexDiff) {
				return posAIndexDiff - posBIndexDiff;
			}
			return a.PositionIndex - b.PositionIndex;
		}

		public List<BattleChara> GetTargetCharaList(int faceIndex, OneTurnCharaOrder attackingUnit, OneTurnCharaOrder defendingUnit, TargetType targetType) {
			if (targetType == TargetType.FellowWhole) {
				// FellowWhole skips the front-row check used by the other types, so back members
				// are included as long as they are alive.
				return _GetAliveCharaFromWholeUnit(attackingUnit);
			}
			
			List<DeploymentInfo> defeningDeployList = defendingUnit.FindAll(n => AbleToBeTarget(n));
			if (targetType == TargetType.Damage1Times || targetType == TargetType.Damage2Times || targetType == TargetType.Damage3Times) {
				// All three repeated-damage types return a single random target here.
				return _GetRandomCharaFromList(defeningDeployList, 1);
			}
			defeningDeployList.Sort((a, b) => TargetOrder(a, b, faceIndex));
			if (targetType == TargetType.Opposite1) {
				return _GetLimitNumCharaFromList(defeningDeployList, 1);
			} else if (targetType == TargetType.Opposite3) {
				return _GetLimitNumCharaFromList(defeningDeployList, 3);
			}
			
			List<DeploymentInfo> attakingDeployList = attackingUnit.FindAll(n => AbleToBeTarget(n));
			attakingDeployList.Sort((a, b) => TargetOrder(a, b, faceIndex));
			if (targetType == TargetType.FellowSelf) {
				return _GetLimitNumCharaFromList(attakingDeployList, 1);
			} else if (targetType == TargetType.Fellow3) {
				return _GetLimitNumCharaFromList(attakingDeployList, 3);
			}
			return new List<BattleChara>();
		}
		
		/// <summary>
		/// Each of the num draws is independent, so the same character can be picked more than
		/// once. An empty list yields no targets.
		/// </summary>
		private List<BattleChara> _GetRandomCharaFromList(List<DeploymentInfo> list, int num) {
			List<BattleChara> charaList = new List<BattleChara>();
			
			if (list.Count > 0) {
				for (int i = 0; i < num; i++) {
					int index = Rand.Range(0, list.Count);
					charaList.Add(list[index].Chara);
				}
			}
			
			return charaList;
		}
		
		private List<BattleChara> _GetLimitNumCharaFromList(List<DeploymentInfo> list, int num) {
			List<BattleChara> charaList = new List<BattleChara>();

			for (int i = 0; i < list.Count; i++) {
				if (i >= num) break;
				charaList.Add(list[i].Chara);
			}
			
			return charaList;
		}
		
		private List<BattleChara> _GetAliveCharaFromWholeUnit(OneTurnCharaOrder unit) {
			List<BattleChara> charaList = new List<BattleChara>();
			
			List<DeploymentInfo> unitDeployList = unit.FindAll(n => n.Chara.IsAlive());
			foreach (DeploymentInfo info in unitDeployList) {
				charaList.Add(info.Chara);
			}
			
			return charaList;
		}
	}
}
