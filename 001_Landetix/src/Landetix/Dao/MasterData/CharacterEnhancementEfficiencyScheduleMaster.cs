/*
 * Holds the enhancement efficiency schedule rows and adds FindByTimestamp, which picks the row
 * whose StartAt to EndAt window covers a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CharacterEnhancementEfficiencyScheduleMaster : TeldaRel.Transaction.ImmutableDaoBase<CharacterEnhancementEfficiencyScheduleMasterEntry>
	{
		public CharacterEnhancementEfficiencyScheduleMaster(IList list) : base(list) {}
		public CharacterEnhancementEfficiencyScheduleMaster(IDictionary dict) : base(dict) {}

	

		/// <summary>
		/// With StartAt 100 and EndAt 200, timestamps 100 and 199 match and 200 does not. OpenedAt
		/// and ClosedAt play no part, and with overlapping windows only the first row found is
		/// returned.
		/// </summary>
		public CharacterEnhancementEfficiencyScheduleMasterEntry FindByTimestamp(long timestamp)
		{
			// Times in seconds; the start is included, the end is not.
			return GetFirstMatchedEntry<CharacterEnhancementEfficiencyScheduleMasterEntry>(e => e.StartAt <= timestamp && timestamp < e.EndAt);
		}
}
}
