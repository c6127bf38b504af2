/*
 * Holds one schedule row of a scenario: a limitation type, a day-of-week span, and start and end
 * times, tagged with a schedule target number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ScenarioScheduleMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public ScenarioScheduleMasterEntry() {}

		public ScenarioScheduleMasterEntry(IDictionary dict) : base(dict) {}

		public long EndTime { get; private set; }

		public System.DayOfWeek FromDayOfWeekType { get; private set; }

		public uint ScenarioID { get; private set; }

		public uint StartTime { get; private set; }

		public System.DayOfWeek ToDayOfWeekType { get; private set; }

		public TimeLimitationType Type { get; private set; }

		public int ScheduleTarget { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			ScheduleTarget = Convert.ToInt32(dict["schedule_target"]);
			EndTime = Convert.ToInt64(dict["end_time"]);
			// The column ints are cast straight to System.DayOfWeek, where 0 is Sunday and 6 is
			// Saturday. A value outside that span still loads without a check.
			FromDayOfWeekType = (System.DayOfWeek)Convert.ToInt32(dict["from_day_of_week_type"]);
			ToDayOfWeekType = (System.DayOfWeek)Convert.ToInt32(dict["to_day_of_week_type"]);
			ScenarioID = Convert.ToUInt32(dict["scenario_id"]);
			// StartTime is an unsigned 32-bit value while EndTime is 64-bit. A negative start_time
			// throws OverflowException, and comparing the two widens StartTime to long.
			StartTime = Convert.ToUInt32(dict["start_time"]);
			// The int is cast to TimeLimitationType without checking that any member has that
			// value.
			Type = (TimeLimitationType)Convert.ToInt32(dict["type"]);
		}
	}
}
