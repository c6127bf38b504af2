/*
 * A typed table of KillerMasterEntry rows with one lookup that returns the first row flagged
 * invalid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class KillerMaster : TeldaRel.Transaction.ImmutableDaoBase<KillerMasterEntry>
	{
		public KillerMaster(IList list) : base(list) {}
		public KillerMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// The predicate reads only IsInvalid, which Init sets from the is_invalid key.
		/// </summary>
		public KillerMasterEntry GetInvalidDataEntry()
		{
			return GetFirstMatchedEntry<KillerMasterEntry>(e => e.IsInvalid);
		}

	}
}
