/*
 * Picks the quests open at the current moment from the immutable quest table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class QuestMaster : TeldaRel.Transaction.ImmutableDaoBase<QuestMasterEntry>
	{
		public QuestMaster(IList list) : base(list) {}
		public QuestMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// The window is half-open. With OpenedAt 100 and ClosedAt 200, a now of 100 is valid and a
		/// now of 200 is not. DateUtil.UnixTime must use the same unit as the stored times.
		/// </summary>
		public List<QuestMasterEntry> FindAllValidQuests()
		{
			long now = DateUtil.UnixTime();
			return GetAllMatchedEntry<QuestMasterEntry>(e => e.OpenedAt <= now && now < e.ClosedAt);
		}

	}
}
