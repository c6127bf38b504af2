/*
 * Holds one blacklisted player: the ID, the name and when the entry was made. An entry is either
 * read by Init from a row or built directly by the four-value constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;


namespace Landetix.Dao.MutableDao
{
	public class BlacklistDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public BlacklistDataEntry() {}

		public BlacklistDataEntry(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Builds an entry from values already at hand instead of from a row.
		/// </summary>
		public BlacklistDataEntry(uint id, int playerID, string playerName, long createdAt)
		{
			ID = id;
			PlayerID = playerID;
			PlayerName = playerName;
			CreatedAt = createdAt;
		}

		/// <summary> The list holds a player once: it is kept by the player's ID. </summary>
		public override string DictionaryKey
		{
			get { return PlayerID.ToString(); }
		}

		public long CreatedAt { get; private set; }

		public int PlayerID { get; private set; }

		public string PlayerName { get; private set; }

		/// <summary>
		/// Only the name can change after creation, since the player ID is the key the list holds
		/// the entry under.
		/// </summary>
		public void SetPlayerName(string playerName)
		{
			PlayerName = playerName;
		}

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CreatedAt = Convert.ToInt64(dict["created_at"]);
			PlayerID = Convert.ToInt32(dict["player_id"]);
			PlayerName = Convert.ToString(dict["player_name"]);
		}
	}
}
