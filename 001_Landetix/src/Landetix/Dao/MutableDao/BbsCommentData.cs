/*
 * Keeps the cached board comments and lets callers add or remove them one at a time or in a batch,
 * always by each comment's DictionaryKey.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;


namespace Landetix.Dao.MutableDao
{
	public class BbsCommentData : TeldaRel.Transaction.ImmutableDaoBase<BbsCommentDataEntry>
	{
		public BbsCommentData(IList list) : base(list) {}
		public BbsCommentData(IDictionary dict) : base(dict) {}

	

		public void AddEntry(BbsCommentDataEntry entry)
		{
			// Assigning by key replaces a comment already held under the same thread and index.
			entryDict[entry.DictionaryKey] = entry;
		}

		public void DeleteEntry(BbsCommentDataEntry entry)
		{
			RemoveEntry(entry.DictionaryKey);
		}

		public void DeleteEntries(IEnumerable<BbsCommentDataEntry> entries)
		{
			foreach (BbsCommentDataEntry entry in entries)
			{
				DeleteEntry(entry);
			}
		}
	}
}
