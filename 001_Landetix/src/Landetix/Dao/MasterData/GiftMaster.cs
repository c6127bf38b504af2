/*
 * A typed table of GiftMasterEntry rows with one lookup that gathers every row whose ID appears in
 * a given list of gift IDs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class GiftMaster : TeldaRel.Transaction.ImmutableDaoBase<GiftMasterEntry>
	{
		public GiftMaster(IList list) : base(list) {}
		public GiftMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Each entry is checked with a linear List.Contains over giftIDs. An ID listed twice still
		/// yields its row once, because each entry is tested only once.
		/// </summary>
		public List<GiftMasterEntry> FindByGiftIDs(List<uint> giftIDs)
		{
			return GetAllMatchedEntry<GiftMasterEntry>(e => giftIDs.Contains(e.ID));
		}

	}
}
