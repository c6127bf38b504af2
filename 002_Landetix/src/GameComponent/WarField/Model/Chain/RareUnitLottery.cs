using System.Collections.Generic;
using Landetix.Dao.MasterData;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Model.Chain
{
	/// <summary>
	/// Draws the rare enemy units of a chained battle from the rare unit table of its map group,
	/// by weight and without drawing one twice. A unit that shares a job with an excluded one is
	/// not drawn, and the jobs of each unit drawn join the excluded set, which is the caller's.
	/// </summary>
	public class RareUnitLottery
	{
		private List<WarFieldChainRareUnitMasterEntry> candidates;
		private HashSet<uint> excludedJobIDSet;
		private Dictionary<uint, HashSet<uint>> jobIDSetByEnemyUnitID;

		public RareUnitLottery(uint mapGroup, HashSet<uint> excludedJobIDSet)
		{
			this.excludedJobIDSet = excludedJobIDSet;
			candidates = TeldaRel.Transaction.Dao.GetInstance<WarFieldChainRareUnitMaster>().Entries<WarFieldChainRareUnitMasterEntry>()
				.FindAll(entry => entry.MapGroup == mapGroup);
			WarFieldEnemyUnitMaster enemyUnitMaster = TeldaRel.Transaction.Dao.GetInstance<WarFieldEnemyUnitMaster>();
			JobIDMappingCreator jobIDMappingCreator = new JobIDMappingCreator();
			jobIDMappingCreator.Process(candidates
				.ConvertAll(entry => enemyUnitMaster.GetEntry<WarFieldEnemyUnitMasterEntry>(entry.EnemyUnitID))
				.FindAll(enemyUnit => enemyUnit != null));
			jobIDSetByEnemyUnitID = jobIDMappingCreator.JobIDSetByEnemyUnitID;
		}

		/// <summary>
		/// Null when no unit is left to draw.
		/// </summary>
		public WarFieldChainRareUnitMasterEntry Draw()
		{
			List<WarFieldChainRareUnitMasterEntry> drawable = candidates.FindAll(entry => !JobIDSetOf(entry).Overlaps(excludedJobIDSet));
			long totalWeight = 0;
			drawable.ForEach(entry => totalWeight += entry.Weight);
			if (totalWeight <= 0)
			{
				return null;
			}
			long lot = (long)(Random.Range(0.0f, 1.0f) * totalWeight);
			WarFieldChainRareUnitMasterEntry drawn = drawable.Find(entry => (lot -= entry.Weight) < 0) ?? drawable[drawable.Count - 1];
			candidates.Remove(drawn);
			excludedJobIDSet.UnionWith(JobIDSetOf(drawn));
			return drawn;
		}

		private HashSet<uint> JobIDSetOf(WarFieldChainRareUnitMasterEntry entry)
		{
			return jobIDSetByEnemyUnitID.ContainsKey(entry.EnemyUnitID) ? jobIDSetByEnemyUnitID[entry.EnemyUnitID] : new HashSet<uint>();
		}
	}
}
