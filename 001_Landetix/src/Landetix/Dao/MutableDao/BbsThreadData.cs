/*
 * Keeps the cached board threads, lets callers add or remove one by its DictionaryKey, and finds
 * the thread owned by the current player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;


namespace Landetix.Dao.MutableDao
{
	public class BbsThreadData : TeldaRel.Transaction.ImmutableDaoBase<BbsThreadDataEntry>
	{
		public BbsThreadData(IList list) : base(list) {}
		public BbsThreadData(IDictionary dict) : base(dict) {}

	

		public void AddEntry(BbsThreadDataEntry entry)
		{
			entryDict[entry.DictionaryKey] = entry;
		}

		public void DeleteEntry(BbsThreadDataEntry entry)
		{
			RemoveEntry(entry.DictionaryKey);
		}

		/// <summary> The thread of the player's own board; null when it is not cached. </summary>
		public BbsThreadDataEntry SelfEntry
		{
			// Searches the entries on every read and compares ThreadOwnerID with the login
			// setting's PlayerId.
			get { return GetFirstMatchedEntry<BbsThreadDataEntry>(e => e.ThreadOwnerID == SakashoLoginSetting.PlayerId); }
		}
	}
}
