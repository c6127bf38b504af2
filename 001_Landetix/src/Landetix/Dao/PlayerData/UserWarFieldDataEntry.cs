/*
 * Records progress on one war field: clear count, best evaluation, whether it is new and whether
 * the S-clear reward was received. Init reads these fields, or the constructor creates them fresh
 * for a war-field ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserWarFieldDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserWarFieldDataEntry() {}

		public UserWarFieldDataEntry(IDictionary dict) : base(dict) {}

		/// <summary>
		/// A new entry uses the war-field ID as its own ID, and its counters and flags start at
		/// their defaults: 0 clears, not new, no reward.
		/// </summary>
		public UserWarFieldDataEntry(uint warFieldID) { ID = warFieldID; WarFieldID = warFieldID; }

		public int ClearCount { get; set; }

		public bool IsNew { get; set; }

		public uint MaxEval { get; set; }

		public bool ReceivedSClearReward { get; set; }

		public uint WarFieldID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			ClearCount = Convert.ToInt32(dict["clear_count"]);
			IsNew = Convert.ToBoolean(dict["is_new"]);
			MaxEval = Convert.ToUInt32(dict["max_eval"]);
			ReceivedSClearReward = Convert.ToBoolean(dict["received_s_clear_reward"]);
			WarFieldID = Convert.ToUInt32(dict["war_field_id"]);
		}
	}
}
