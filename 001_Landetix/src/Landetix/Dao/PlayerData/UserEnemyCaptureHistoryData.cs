/*
 * Holds capture counts for each enemy and finds an entry by its war field enemy ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserEnemyCaptureHistoryData : TeldaRel.Transaction.MutableDaoBase<UserEnemyCaptureHistoryDataEntry>
	{
		public UserEnemyCaptureHistoryData(IList list) : base(list) {}
		public UserEnemyCaptureHistoryData(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Matches on WarFieldEnemyID rather than ID, so it also finds loaded entries whose ID
		/// differs from the enemy ID.
		/// </summary>
		public UserEnemyCaptureHistoryDataEntry FindByWarFieldEnemyID(uint warFieldEnemyID)
		{
			return GetFirstMatchedEntry<UserEnemyCaptureHistoryDataEntry>(e => e.WarFieldEnemyID == warFieldEnemyID);
		}

	}
}
