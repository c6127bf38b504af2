/*
 * A typed table of NPCWarFieldAreaRewardMasterEntry rows with a lookup that collects every reward
 * row for a given area ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class NPCWarFieldAreaRewardMaster : TeldaRel.Transaction.ImmutableDaoBase<NPCWarFieldAreaRewardMasterEntry>
	{
		public NPCWarFieldAreaRewardMaster(IList list) : base(list) {}
		public NPCWarFieldAreaRewardMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Several rows may share one area, and each of them is returned.
		/// </summary>
		public List<NPCWarFieldAreaRewardMasterEntry> FindAllByAreaID(uint areaID)
		{
			return GetAllMatchedEntry<NPCWarFieldAreaRewardMasterEntry>(e => e.AreaID == areaID);
		}

	}
}
