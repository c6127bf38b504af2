using System;

/// <summary>
/// Unix time helpers. UnixTime() is in milliseconds; every other unix time here is in seconds.
/// The "WithLocalTime" helpers read the time in the device's time zone.
/// </summary>
public static class DateUtil
{
	private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	private static readonly string[] JapaneseDaysOfWeek = { "日", "月", "火", "水", "木", "金", "土" };

	/// <summary>
	/// Now, in milliseconds since the epoch.
	/// </summary>
	public static long UnixTime()
	{
		return (long)(DateTime.UtcNow - Epoch).TotalMilliseconds;
	}

	/// <summary>
	/// Now, in seconds since the epoch.
	/// </summary>
	public static int UnixTimeAsSecs()
	{
		return (int)(UnixTime() / 1000L);
	}

	/// <summary>
	/// Now, as a UTC DateTime.
	/// </summary>
	public static DateTime UnixDateTime()
	{
		return UnixTimeToDateTime(UnixTimeAsSecs());
	}

	/// <summary>
	/// Now, as a local DateTime.
	/// </summary>
	public static DateTime LocalDateTime()
	{
		return UnixTimeToLocalDateTime(UnixTimeAsSecs());
	}

	public static DateTime UnixTimeToDateTime(long unixTime)
	{
		return Epoch.AddSeconds(unixTime);
	}

	public static DateTime UnixTimeToLocalDateTime(long unixTime)
	{
		return UnixTimeToDateTime(unixTime).ToLocalTime();
	}

	public static long DateTimeToUnixTime(DateTime dateTime)
	{
		return (long)(dateTime.ToUniversalTime() - Epoch).TotalSeconds;
	}

	/// <summary>
	/// Local midnight of the day that holds the given time.
	/// </summary>
	public static DateTime StartDateTimeOfUnixTimeWithLocalTime(long unixTime)
	{
		return UnixTimeToLocalDateTime(unixTime).Date;
	}

	public static DayOfWeek GetDayOfWeekWithLocalTime(long unixTime)
	{
		return UnixTimeToLocalDateTime(unixTime).DayOfWeek;
	}

	public static DayOfWeek GetPreviousDayOfWeek(DayOfWeek dayOfWeek)
	{
		return (DayOfWeek)(((int)dayOfWeek + 6) % 7);
	}

	public static string GetDayOfWeekInJapanese(DayOfWeek dayOfWeek)
	{
		return JapaneseDaysOfWeek[(int)dayOfWeek];
	}

	/// <summary>
	/// Whether the local weekday of the time lies in from..to, both included; the span may wrap
	/// over the end of the week (Friday..Monday).
	/// </summary>
	public static bool ContainsDayOfWeekSpan(DayOfWeek from, DayOfWeek to, long unixTime)
	{
		return DaysFrom(from, GetDayOfWeekWithLocalTime(unixTime)) <= DaysFrom(from, to);
	}

	/// <summary>
	/// The time left from the given time to the end of the last day (to) of the weekday span.
	/// </summary>
	public static TimeSpan RemainingTimeOfTheDayWithLocalTime(DayOfWeek from, DayOfWeek to, long unixTime)
	{
		DayOfWeek today = GetDayOfWeekWithLocalTime(unixTime);
		DateTime endOfSpan = StartDateTimeOfUnixTimeWithLocalTime(unixTime).AddDays(DaysFrom(today, to) + 1);
		return endOfSpan - UnixTimeToLocalDateTime(unixTime);
	}

	/// <summary>
	/// How long ago the time was, in the largest whole unit: seconds, minutes, hours or days.
	/// </summary>
	public static string RelativeTimeString(long unixTime)
	{
		TimeSpan elapsed = UnixDateTime() - UnixTimeToDateTime(unixTime);
		if (elapsed.TotalMinutes < 1)
		{
			return Math.Max(0, (int)elapsed.TotalSeconds) + "秒前";
		}
		if (elapsed.TotalHours < 1)
		{
			return (int)elapsed.TotalMinutes + "分前";
		}
		if (elapsed.TotalDays < 1)
		{
			return (int)elapsed.TotalHours + "時間前";
		}
		return (int)elapsed.TotalDays + "日前";
	}

	private static int DaysFrom(DayOfWeek from, DayOfWeek to)
	{
		return ((int)to - (int)from + 7) % 7;
	}
}
