/*
 * A typed table of NPCWarFieldRewardMasterEntry rows with lookups that collect the reward rows for
 * one war field ID or for a list of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class NPCWarFieldRewardMaster : TeldaRel.Transaction.ImmutableDaoBase<NPCWarFieldRewardMasterEntry>
	{
		public NPCWarFieldRewardMaster(IList list) : base(list) {}
		public NPCWarFieldRewardMaster(IDictionary dict) : base(dict) {}

		public List<NPCWarFieldRewardMasterEntry> FindAllByWarFieldID(uint warFieldID)
		{
			return GetAllMatchedEntry<NPCWarFieldRewardMasterEntry>(e => e.WarFieldID == warFieldID);
		}

		/// <summary>
		/// Each entry costs a linear List.Contains scan, and an ID listed twice still yields its
		/// rows only once.
		/// </summary>
		public List<NPCWarFieldRewardMasterEntry> FindAllByWarFieldIDs(List<uint> warFieldIDs)
		{
			return GetAllMatchedEntry<NPCWarFieldRewardMasterEntry>(e => warFieldIDs.Contains(e.WarFieldID));
		}

	}
}
