/*
 * Returns all conditions attached to one quest from the immutable quest condition table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class QuestConditionMaster : TeldaRel.Transaction.ImmutableDaoBase<QuestConditionMasterEntry>
	{
		public QuestConditionMaster(IList list) : base(list) {}
		public QuestConditionMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// The name says Find in the singular, but the result holds every row whose QuestID
		/// matches, in base scan order.
		/// </summary>
		public List<QuestConditionMasterEntry> FindByQuestID(uint questID)
		{
			return GetAllMatchedEntry<QuestConditionMasterEntry>(e => e.QuestID == questID);
		}

	}
}
