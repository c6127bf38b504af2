using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class PvpEventPointRewardMaster : TeldaRel.Transaction.ImmutableDaoBase<PvpEventPointRewardMasterEntry>
	{
		public PvpEventPointRewardMaster(IList list) : base(list) {}
		public PvpEventPointRewardMaster(IDictionary dict) : base(dict) {}

		public List<PvpEventPointRewardMasterEntry> FindAllByEventIDAndMinPointAndMaxPoint(int eventID, int minPoint, int maxPoint, ref List<int> rewardPoints)
		{
			// The rewards whose point lies in minPoint..maxPoint, both included; their points are added to rewardPoints,
			// a new list when the caller hands none (PvpEventPointReward hands null).
			rewardPoints = rewardPoints ?? new List<int>();
			List<PvpEventPointRewardMasterEntry> entries = GetAllMatchedEntry<PvpEventPointRewardMasterEntry>(e => e.EventID == eventID && minPoint <= e.Point && e.Point <= maxPoint);
			entries.Sort((a, b) => a.Point.CompareTo(b.Point));
			foreach (PvpEventPointRewardMasterEntry entry in entries)
			{
				rewardPoints.Add(entry.Point);
			}
			return entries;
		}

		public PvpEventPointRewardMasterEntry FindNextByEventIDAndMinPoint(int eventID, int minPoint, out int point)
		{
			// The reward with the smallest point at or above minPoint; point is its point (0 when there is none).
			PvpEventPointRewardMasterEntry next = null;
			foreach (PvpEventPointRewardMasterEntry entry in GetAllMatchedEntry<PvpEventPointRewardMasterEntry>(e => e.EventID == eventID && minPoint <= e.Point))
			{
				if (next == null || entry.Point < next.Point)
				{
					next = entry;
				}
			}
			point = next == null ? 0 : next.Point;
			return next;
		}

	}
}
