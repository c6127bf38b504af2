namespace Landetix.Events
{
	/// <summary>
	/// Where a time falls in a schedule: announced, open, in the moratorium after closing, expired.
	/// Times are in milliseconds; without a time, now is used. Each start is included, each end is not.
	/// </summary>
	public static class ScheduleUtil
	{
		public static bool IsInAnnouncement(ISchedule schedule, long time)
		{
			return schedule.AnnouncedAt <= time && time < schedule.OpenedAt;
		}

		public static bool IsInAnnouncement(ISchedule schedule)
		{
			return IsInAnnouncement(schedule, DateUtil.UnixTime());
		}

		public static bool IsIn(ISchedule schedule, long time)
		{
			return schedule.OpenedAt <= time && time < schedule.ClosedAt;
		}

		public static bool IsIn(ISchedule schedule)
		{
			return IsIn(schedule, DateUtil.UnixTime());
		}

		public static bool IsInMoratorium(ISchedule schedule, long time)
		{
			return schedule.ClosedAt <= time && time < schedule.ExpiredAt;
		}

		public static bool IsInMoratorium(ISchedule schedule)
		{
			return IsInMoratorium(schedule, DateUtil.UnixTime());
		}

		public static bool IsAfterOpened(ISchedule schedule, long time)
		{
			return schedule.OpenedAt <= time;
		}

		public static bool IsAfterOpened(ISchedule schedule)
		{
			return IsAfterOpened(schedule, DateUtil.UnixTime());
		}

		public static bool IsAfterClosed(ISchedule schedule, long time)
		{
			return schedule.ClosedAt <= time;
		}

		public static bool IsAfterClosed(ISchedule schedule)
		{
			return IsAfterClosed(schedule, DateUtil.UnixTime());
		}

		public static bool IsAfterExpired(ISchedule schedule, long time)
		{
			return schedule.ExpiredAt <= time;
		}

		public static bool IsAfterExpired(ISchedule schedule)
		{
			return IsAfterExpired(schedule, DateUtil.UnixTime());
		}
	}
}
