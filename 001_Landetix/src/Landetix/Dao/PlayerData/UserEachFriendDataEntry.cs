/*
 * Stores the last help time recorded for one friend player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserEachFriendDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserEachFriendDataEntry() {}

		public UserEachFriendDataEntry(IDictionary dict) : base(dict) {}

		/// <summary>
		/// The player ID doubles as the entry ID here, while saved data reads id and player_id
		/// separately.
		/// </summary>
		public UserEachFriendDataEntry(uint playerID) { ID = playerID; PlayerID = playerID; }

		public long LastHelpTime { get; set; }

		public uint PlayerID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			LastHelpTime = Convert.ToInt64(dict["last_help_time"]);
			PlayerID = Convert.ToUInt32(dict["player_id"]);
		}
	}
}
