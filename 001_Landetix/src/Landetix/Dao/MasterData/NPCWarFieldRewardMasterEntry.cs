/*
 * Holds one reward row that links a war field ID with a gift ID, plus a flag limiting the reward
 * to the first time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class NPCWarFieldRewardMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public NPCWarFieldRewardMasterEntry() {}

		public NPCWarFieldRewardMasterEntry(IDictionary dict) : base(dict) {}

		public bool FirstTimeOnly { get; private set; }

		public uint GiftID { get; private set; }

		public uint WarFieldID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// A null first_time_only converts to false, so such a reward is not limited to the
			// first time.
			FirstTimeOnly = Convert.ToBoolean(dict["first_time_only"]);
			GiftID = Convert.ToUInt32(dict["gift_id"]);
			WarFieldID = Convert.ToUInt32(dict["war_field_id"]);
		}
	}
}
