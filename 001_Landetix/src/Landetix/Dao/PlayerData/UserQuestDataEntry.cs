/*
 * Stores one quest's cleared flag for the player, keyed by the quest ID and loaded by Init from
 * server data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserQuestDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserQuestDataEntry() {}

		public UserQuestDataEntry(IDictionary dict) : base(dict) {}

		/// <summary>
		/// ID and QuestID both take the quest ID, so each quest has exactly one entry key.
		/// </summary>
		public UserQuestDataEntry(uint questID) { ID = questID; QuestID = questID; }

		public bool IsCleared { get; set; }

		public uint QuestID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			QuestID = Convert.ToUInt32(dict["quest_id"]);
			IsCleared = Convert.ToBoolean(dict["is_cleared"]);
		}
	}
}
