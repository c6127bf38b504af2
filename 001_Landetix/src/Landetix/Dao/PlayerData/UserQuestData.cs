/*
 * Holds the player's quest records, with a lookup that returns the first entry for a quest ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserQuestData : TeldaRel.Transaction.MutableDaoBase<UserQuestDataEntry>
	{
		public UserQuestData(IList list) : base(list) {}
		public UserQuestData(IDictionary dict) : base(dict) {}

		public UserQuestDataEntry FindByQuestID(uint questID)
		{
			return GetFirstMatchedEntry<UserQuestDataEntry>(e => e.QuestID == questID);
		}

	}
}
