/*
 * Records one player who was skipped as an opponent in one event, along with when and how its
 * status was last sent. The entry key joins the event and the user, so the same user can appear
 * once per event without clashing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserBlackListDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserBlackListDataEntry() {}

		public UserBlackListDataEntry(IDictionary dict) : base(dict) {}

		/// <summary> The player (ID) that could not be had as an opponent in the event. </summary>
		public UserBlackListDataEntry(uint userID, long updatedAt, uint eventID, int sendStatus)
		{
			ID = userID;
			EventID = eventID;
			ResetStatus(updatedAt, sendStatus);
		}

		public uint EventID { get; private set; }

		/// <summary> One entry a player an event. </summary>
		public override string DictionaryKey
		{
			// Example: event 12 and user 345 give the key "12_345".
			get { return Key(EventID, ID); }
		}

		public static string Key(uint eventID, uint userID)
		{
			return eventID + "_" + userID;
		}

		/// <summary>
		/// Both values are always written together, and the constructor calls this too, so both
		/// paths set the time and status the same way.
		/// </summary>
		public void ResetStatus(long updatedAt, int sendStatus)
		{
			UpdatedAt = updatedAt;
			SendStatus = sendStatus;
		}

		public long UpdatedAt { get; private set; }

		public int SendStatus { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			EventID = Convert.ToUInt32(dict["event_id"]);
			SendStatus = Convert.ToInt32(dict["send_status"]);
			UpdatedAt = Convert.ToInt64(dict["updated_at"]);
		}
	}
}
