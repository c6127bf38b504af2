/*
 * Holds the player's world entries and gives the first one whose WorldID matches the asked world.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserWorldData : TeldaRel.Transaction.MutableDaoBase<UserWorldDataEntry>
	{
		public UserWorldData(IList list) : base(list) {}
		public UserWorldData(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Matches on WorldID, not the entry ID, though the world-ID constructor of
		/// UserWorldDataEntry sets both to the same value.
		/// </summary>
		public UserWorldDataEntry FindByWorldID(uint worldID)
		{
			return GetFirstMatchedEntry<UserWorldDataEntry>(e => e.WorldID == worldID);
		}

	}
}
