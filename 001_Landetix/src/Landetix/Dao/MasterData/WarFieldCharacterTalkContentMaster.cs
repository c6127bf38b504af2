/*
 * Holds talk content rows and groups them by talk ID for a requested set of IDs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldCharacterTalkContentMaster : TeldaRel.Transaction.ImmutableDaoBase<WarFieldCharacterTalkContentMasterEntry>
	{
		public WarFieldCharacterTalkContentMaster(IList list) : base(list) {}
		public WarFieldCharacterTalkContentMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Returns one list per talk ID that has matching entries. Requested IDs with no entries
		/// are absent from the result rather than mapped to an empty list.
		/// </summary>
		public Dictionary<uint, List<WarFieldCharacterTalkContentMasterEntry>> FindByTalkIDSet(HashSet<uint> talkIDs)
		{
			var result = new Dictionary<uint, List<WarFieldCharacterTalkContentMasterEntry>>();
			foreach (WarFieldCharacterTalkContentMasterEntry entry in GetAllMatchedEntry<WarFieldCharacterTalkContentMasterEntry>(e => talkIDs.Contains(e.TalkID)))
			{
				// Lists keep the order in which GetAllMatchedEntry returns the entries; they are
				// not sorted by PlayOrder here.
				if (!result.ContainsKey(entry.TalkID))
				{
					result.Add(entry.TalkID, new List<WarFieldCharacterTalkContentMasterEntry>());
				}
				result[entry.TalkID].Add(entry);
			}
			return result;
		}

	}
}
