/*
 * Reads one enhancement efficiency schedule row: a StartAt and EndAt window, separate OpenedAt and
 * ClosedAt times, a notification flag, and three pairs of a signed efficiency and an unsigned
 * weight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CharacterEnhancementEfficiencyScheduleMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public CharacterEnhancementEfficiencyScheduleMasterEntry() {}

		public CharacterEnhancementEfficiencyScheduleMasterEntry(IDictionary dict) : base(dict) {}

		public long ClosedAt { get; private set; }

		public bool Notification { get; private set; }

		public long OpenedAt { get; private set; }

		/// <summary>
		/// Efficiencies are int and may be negative; weights are uint, so a negative weight throws
		/// an OverflowException in Init.
		/// </summary>
		public int Type1Efficiency { get; private set; }

		public uint Type1Weight { get; private set; }

		public int Type2Efficiency { get; private set; }

		public uint Type2Weight { get; private set; }

		public int Type3Efficiency { get; private set; }

		public uint Type3Weight { get; private set; }

		/// <summary>
		/// StartAt and EndAt are what CharacterEnhancementEfficiencyScheduleMaster.FindByTimestamp
		/// tests; OpenedAt and ClosedAt are read but not used by that search.
		/// </summary>
		public long StartAt { get; private set; }

		public long EndAt { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			EndAt = Convert.ToInt64(dict["end_at"]);
			StartAt = Convert.ToInt64(dict["start_at"]);
			ClosedAt = Convert.ToInt64(dict["closed_at"]);
			Notification = Convert.ToBoolean(dict["notification"]);
			OpenedAt = Convert.ToInt64(dict["opened_at"]);
			Type1Efficiency = Convert.ToInt32(dict["type1_efficiency"]);
			Type1Weight = Convert.ToUInt32(dict["type1_weight"]);
			Type2Efficiency = Convert.ToInt32(dict["type2_efficiency"]);
			Type2Weight = Convert.ToUInt32(dict["type2_weight"]);
			Type3Efficiency = Convert.ToInt32(dict["type3_efficiency"]);
			Type3Weight = Convert.ToUInt32(dict["type3_weight"]);
		}
	}
}
