/*
 * Records one event drawn before a war-field battle. The eventID constructor and Init both set ID
 * and EventID; the constructor sets them to the same value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserWarFieldEventPreLotDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserWarFieldEventPreLotDataEntry() {}

		public UserWarFieldEventPreLotDataEntry(IDictionary dict) : base(dict) {}

		/// <summary> An event drawn before the battle, kept under the event's ID. </summary>
		public UserWarFieldEventPreLotDataEntry(uint eventID)
		{
			ID = eventID;
			EventID = eventID;
		}

		public uint EventID { get; private set; }

		public override void Init(IDictionary dict)
		{
			// Init reads id and event_id separately, so a loaded entry may have an ID that differs
			// from its EventID.
			ID = Convert.ToUInt32(dict["id"]);
			EventID = Convert.ToUInt32(dict["event_id"]);
		}
	}
}
