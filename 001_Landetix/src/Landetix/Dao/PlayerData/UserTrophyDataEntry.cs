/*
 * Records one owned trophy. Init reads the entry's ID and the trophy_id column separately, so the
 * entry ID and the trophy ID may differ.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserTrophyDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserTrophyDataEntry() {}

		public UserTrophyDataEntry(IDictionary dict) : base(dict) {}

		public uint TrophyID { get; set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			TrophyID = Convert.ToUInt32(dict["trophy_id"]);
		}
	}
}
