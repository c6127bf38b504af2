/*
 * Counts capture successes and failures against one war field enemy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserEnemyCaptureHistoryDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserEnemyCaptureHistoryDataEntry() {}

		public UserEnemyCaptureHistoryDataEntry(IDictionary dict) : base(dict) {}

		/// <summary>
		/// The enemy ID is used as the entry ID too, and both counts start at 0.
		/// </summary>
		public UserEnemyCaptureHistoryDataEntry(uint warFieldEnemyID) { ID = warFieldEnemyID; WarFieldEnemyID = warFieldEnemyID; }

		public uint CaptureFailCount { get; set; }

		public uint CaptureSuccessCount { get; set; }

		public uint WarFieldEnemyID { get; private set; }

		/// <summary>
		/// Clears only the failure count; CaptureSuccessCount is left as it is.
		/// </summary>
		public void ResetFailCount()
		{
			CaptureFailCount = 0;
		}

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// Counts must be non-negative to fit a uint, or OverflowException is thrown.
			CaptureFailCount = Convert.ToUInt32(dict["capture_fail_count"]);
			CaptureSuccessCount = Convert.ToUInt32(dict["capture_success_count"]);
			WarFieldEnemyID = Convert.ToUInt32(dict["war_field_enemy_id"]);
		}
	}
}
