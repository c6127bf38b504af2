/*
 * Reads the current Unix time through DateUtil and wraps a start/end pair of Unix times. Now is in
 * seconds and NowInMilliSec in milliseconds; RmcSystemAPI scales seconds by 1000 itself.
 */
using System;

namespace Landetix.Model.RankMatch
{

	/// <summary>
	/// Represent the current time.
	/// </summary>
	public static class RmcTime
	{
		/// <summary>
		/// Seconds since the Unix epoch. This is the unit all of the Rmc APIs take as their default
		/// time argument.
		/// </summary>
		public static long Now { get { return DateUtil.UnixTimeAsSecs(); } }

		public static long NowInMilliSec { get { return DateUtil.UnixTime(); } }

		public static DateTime NowDateTime { get { return DateUtil.UnixTimeToDateTime(RmcTime.Now).ToLocalTime(); } }
	}

	/// <summary>
	/// Represent a specific unix time.
	/// It can be use in tests.
	/// </summary>
	public class RmcUnixTimePeriod
	{
		public long Start;
		public long End;

		public RmcUnixTimePeriod() { }
		public RmcUnixTimePeriod(long inStart, long inEnd) { Start = inStart; End = inEnd; }

		/// <summary>
		/// End minus Start, which is negative when End comes before Start, since nothing checks the
		/// order.
		/// </summary>
		public long Length { get { return End - Start; } }
		public DateTime StartDateTime { get { return DateUtil.UnixTimeToLocalDateTime(Start); } }
		public DateTime EndDateTime { get { return DateUtil.UnixTimeToLocalDateTime(End); } }
		public DateTime LengthDateTime { get { return DateUtil.UnixTimeToLocalDateTime(Length); } }

		public override string ToString()
		{
			return string.Format("[RmcTimePeriod: Start={0}, End={1}, Length={2}]", Start, End, Length);
		}
	}
}
