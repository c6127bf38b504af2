/*
 * Holds the player's PvP battle log. Insert appends a log under a fresh ID from NextID, and Purge
 * trims the logs by age and by count. HasEntry reports whether any log is stored at all.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserPvpBattleLogData : TeldaRel.Transaction.MutableDaoBase<UserPvpBattleLogDataEntry>
	{
		public UserPvpBattleLogData(IList list) : base(list) {}
		public UserPvpBattleLogData(IDictionary dict) : base(dict) {}

		public bool HasEntry()
		{
			return entryDict.Count > 0;
		}

		public void Insert(int opponentPlayerID, int? ratingDiff, int result, bool exceededDispMaximumRating, long createdAt)
		{
			uint id = NextID();
			InsertEntry(new UserPvpBattleLogDataEntry(id, opponentPlayerID, ratingDiff, result, exceededDispMaximumRating, createdAt));
		}

		/// <summary>
		/// Drops the logs made before threshold (when one is given), then all but the newest maxLogs.
		/// </summary>
		public void Purge(uint maxLogs, long? threshold)
		{
			// Logs are sorted newest first. Logs with equal CreatedAt put the higher ID first, so
			// the order is always fixed.
			List<UserPvpBattleLogDataEntry> logs = Entries<UserPvpBattleLogDataEntry>().OrderByDescending(e => e.CreatedAt).ThenByDescending(e => e.ID).ToList();
			for (int i = 0; i < logs.Count; i++)
			{
				// Example: with maxLogs 2 and five logs, the three oldest are removed. With a
				// threshold, any log older than it is removed even if it is among the newest two,
				// and maxLogs 0 removes every log.
				if (i >= maxLogs || (threshold.HasValue && logs[i].CreatedAt < threshold.Value))
				{
					RemoveEntry(logs[i].DictionaryKey);
				}
			}
		}
	}
}
