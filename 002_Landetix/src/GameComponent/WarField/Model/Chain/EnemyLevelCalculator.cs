using System.Collections.Generic;
using Landetix.Dao.MasterData;

namespace Landetix.GameComponent.WarField.Model.Chain
{
	/// <summary>
	/// Works out the levels of one enemy unit's slots in a chained battle from the player's deck:
	/// the unit's strength is the deck's total life times a random coefficient between the chain
	/// level's LifeCoeffMin and LifeCoeffMax, plus LifeEnhancementOffset; each LifeEnhancementPerLv
	/// of it is one level, and the levels are shared among the slots by their partition weights
	/// (a slot with no weight counts 1). Every slot gets at least level 1.
	/// </summary>
	public class EnemyLevelCalculator
	{
		private IWarFieldChainEnemyParameterSetting setting;
		private IWarFieldChainEnemyParameterRandomCoeff randomCoeff;

		public EnemyLevelCalculator(IWarFieldChainEnemyParameterSetting setting, IWarFieldChainEnemyParameterRandomCoeff randomCoeff)
		{
			this.setting = setting;
			this.randomCoeff = randomCoeff;
		}

		public Dictionary<byte, uint> Calculate(List<byte> slotIDs, int playerDeckTotalLife)
		{
			var weightBySlotID = new Dictionary<byte, int>();
			if (setting.EnemyLvPartitionWeights != null) {
				setting.EnemyLvPartitionWeights.ForEach(weight => weightBySlotID[weight.SlotID] = weight.Weight);
			}
			int weightSum = 0;
			slotIDs.ForEach(slotID => weightSum += Weight(weightBySlotID, slotID));

			float coeff = randomCoeff == null ? 1f : UnityEngine.Random.Range(randomCoeff.LifeCoeffMin, randomCoeff.LifeCoeffMax);
			float strength = playerDeckTotalLife * coeff + setting.LifeEnhancementOffset;
			float totalLv = setting.LifeEnhancementPerLv > 0 ? strength / setting.LifeEnhancementPerLv : 0f;

			var lvBySlotID = new Dictionary<byte, uint>();
			slotIDs.ForEach(slotID => {
				float lv = weightSum > 0 ? totalLv * Weight(weightBySlotID, slotID) / weightSum : 0f;
				lvBySlotID[slotID] = (uint)System.Math.Max(1, (int)lv);
			});
			return lvBySlotID;
		}

		private static int Weight(Dictionary<byte, int> weightBySlotID, byte slotID)
		{
			return weightBySlotID.ContainsKey(slotID) ? weightBySlotID[slotID] : 1;
		}
	}
}
