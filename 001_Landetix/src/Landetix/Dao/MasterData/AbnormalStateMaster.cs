/*
 * Table of AbnormalStateMasterEntry rows. It adds one lookup, GetInvalidDataEntry, for a row
 * flagged is_invalid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class AbnormalStateMaster : TeldaRel.Transaction.ImmutableDaoBase<AbnormalStateMasterEntry>
	{
		public AbnormalStateMaster(IList list) : base(list) {}
		public AbnormalStateMaster(IDictionary dict) : base(dict) {}

		public AbnormalStateMasterEntry GetInvalidDataEntry()
		{
			// The lookup goes through GetFirstMatchedEntry, with the IsInvalid flag as the test.
			return GetFirstMatchedEntry<AbnormalStateMasterEntry>(e => e.IsInvalid);
		}

	}
}
