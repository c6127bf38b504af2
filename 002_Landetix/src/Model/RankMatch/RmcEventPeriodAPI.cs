/*
 * Answers time questions about the rank-match event using the event-period and fever-time tables
 * obtained through RmcDaoAPI. Each event period has a Day, a TermID, a Start, an End where
 * fighting stops, and a Calculate deadline, so one period covers a fighting window followed by a
 * calculating window. Most queries rescan the tables on every call. Lookups that find nothing
 * return INVALID_DAY, INVALID_TERM_ID, null or an empty list. The properties ending in "Now" pass
 * RmcTime.Now to the matching time-based method. Fever state combines the fever-time table with a
 * lead-in window of RmcParams.CloudyTimeLength before each fever period.
 */
using System.Collections.Generic;
using Landetix.Dao.ImmutableDao;

namespace Landetix.Model.RankMatch
{
	public static class RmcEventPeriodAPI
	{
		public const int INVALID_DAY = -1;

		public const int INVALID_TERM_ID = -1;

		/// <summary>
		/// Fighting is checked first. Both the fighting and calculating ranges include End, so a
		/// time exactly equal to End counts as Fighting.
		/// </summary>
		public static RmcEventState GetEventState(long time)
		{
			if (IsInFightingPeriod(time))
			{
				return RmcEventState.Fighting;
			}
			if (IsInCalculateTerm(time))
			{
				return RmcEventState.Calclating;
			}
			return RmcEventState.NotAvailable;
		}

		/// <summary>
		/// Each "current" property reads RmcTime.Now on its own. Two properties read one after the
		/// other can therefore fall on opposite sides of a period boundary.
		/// </summary>
		public static RmcEventState EventState
		{
			get
			{
				return GetEventState(RmcTime.Now);
			}
		}

		public static int CurrentTermID
		{
			get
			{
				return GetTermID(RmcTime.Now);
			}
		}

		public static int CurrentDay
		{
			get
			{
				return GetDay(RmcTime.Now);
			}
		}

		public static RmcEventPeriodDataEntry CurrentPeriodData
		{
			get
			{
				return GetEventPeriod(RmcTime.Now);
			}
		}

		/// <summary>
		/// Builds the span from the earliest Start to the latest End; Calculate deadlines are not
		/// included. For example, periods [100,200] and [300,400] give [100,400]. An empty table
		/// logs a warning and returns (0,0).
		/// </summary>
		public static RmcUnixTimePeriod GetTotalEventPeriod()
		{
			List<RmcEventPeriodDataEntry> eventPeriods = RmcDaoAPI.EventPeriodData.Entries<RmcEventPeriodDataEntry>();
			if (eventPeriods.Count == 0)
			{
				global::Debug.LogWarning("no event time period data was found.");
				return new RmcUnixTimePeriod(0L, 0L);
			}
			RmcUnixTimePeriod rmcUnixTimePeriod = new RmcUnixTimePeriod(long.MaxValue, long.MinValue);
			foreach (RmcEventPeriodDataEntry eventPeriod in eventPeriods)
			{
				if (eventPeriod.Start < rmcUnixTimePeriod.Start)
				{
					rmcUnixTimePeriod.Start = eventPeriod.Start;
				}
				if (eventPeriod.End > rmcUnixTimePeriod.End)
				{
					rmcUnixTimePeriod.End = eventPeriod.End;
				}
			}
			return rmcUnixTimePeriod;
		}

		public static RmcUnixTimePeriod GetDayUnixTimePeriodOfTheTime(long time)
		{
			return GetDayUnixTimePeriod(GetDay(time));
		}

		/// <summary>
		/// Zero means "not set yet" for both Start and End. The end of the span is the latest
		/// Calculate, so it includes the calculating window. For example, periods on one day with
		/// Start 100/Calculate 250 and Start 300/Calculate 450 give (100,450). A day with no
		/// periods, including INVALID_DAY, gives (0,0).
		/// </summary>
		public static RmcUnixTimePeriod GetDayUnixTimePeriod(int day)
		{
			RmcUnixTimePeriod dayBasedPeriod = new RmcUnixTimePeriod(0L, 0L);
			List<RmcEventPeriodDataEntry> eventPeriodsOfTheDay = GetEventPeriodsOfTheDay(day);
			foreach (RmcEventPeriodDataEntry eventPeriod in eventPeriodsOfTheDay)
			{
				if (dayBasedPeriod.Start == 0L || dayBasedPeriod.Start > eventPeriod.Start)
				{
					dayBasedPeriod.Start = eventPeriod.Start;
				}
				if (dayBasedPeriod.End == 0L || dayBasedPeriod.End < eventPeriod.Calculate)
				{
					dayBasedPeriod.End = eventPeriod.Calculate;
				}
			}
			return dayBasedPeriod;
		}

		/// <summary>
		/// Matches Start through Calculate inclusive, so a time in the calculating window still
		/// belongs to its period. When periods overlap, the first matching entry wins.
		/// </summary>
		public static RmcEventPeriodDataEntry GetEventPeriod(long time)
		{
			return RmcDaoAPI.EventPeriodData.GetFirstMatchedEntry((RmcEventPeriodDataEntry data) => time >= data.Start && time <= data.Calculate);
		}

		/// <summary>
		/// A negative day returns an empty list, so passing INVALID_DAY yields no periods.
		/// </summary>
		public static List<RmcEventPeriodDataEntry> GetEventPeriodsOfTheDay(int day)
		{
			if (day < 0)
			{
				return new List<RmcEventPeriodDataEntry>();
			}
			return RmcDaoAPI.EventPeriodData.GetAllMatchedEntry((RmcEventPeriodDataEntry data) => data.Day == day);
		}

		public static RmcEventPeriodDataEntry GetEventPeriodOfTermID(int termID)
		{
			return RmcDaoAPI.EventPeriodData.GetFirstMatchedEntry((RmcEventPeriodDataEntry data) => data.TermID == termID);
		}

		/// <summary>
		/// Includes the given term itself, because the match uses &lt;= on Start. The result is
		/// sorted by ascending Start. The comparator takes the sign of the long difference rather
		/// than casting it to int, so large gaps can't overflow. An unknown termID gives an empty
		/// list.
		/// </summary>
		public static List<RmcEventPeriodDataEntry> GetEventPeriodsBeforeTermID(int termID, bool bSameDayOnly = true)
		{
			RmcEventPeriodDataEntry theTermData = GetEventPeriodOfTermID(termID);
			if (theTermData == null)
			{
				return new List<RmcEventPeriodDataEntry>();
			}
			List<RmcEventPeriodDataEntry> allMatchedEntry = RmcDaoAPI.EventPeriodData.GetAllMatchedEntry((RmcEventPeriodDataEntry data) => data.Start <= theTermData.Start && (!bSameDayOnly || data.Day == theTermData.Day));
			allMatchedEntry.Sort(delegate(RmcEventPeriodDataEntry a, RmcEventPeriodDataEntry b)
			{
				long startDiff = a.Start - b.Start;
				return (startDiff >= 0) ? ((startDiff > 0) ? 1 : 0) : (-1);
			});
			return allMatchedEntry;
		}

		/// <summary>
		/// Mirrors the method above. It includes the given term and every later start, sorted by
		/// ascending Start.
		/// </summary>
		public static List<RmcEventPeriodDataEntry> GetEventPeriodsAfterTermID(int termID, bool bSameDayOnly = true)
		{
			RmcEventPeriodDataEntry theTermData = GetEventPeriodOfTermID(termID);
			if (theTermData == null)
			{
				return new List<RmcEventPeriodDataEntry>();
			}
			List<RmcEventPeriodDataEntry> allMatchedEntry = RmcDaoAPI.EventPeriodData.GetAllMatchedEntry((RmcEventPeriodDataEntry data) => data.Start >= theTermData.Start && (!bSameDayOnly || data.Day == theTermData.Day));
			allMatchedEntry.Sort(delegate(RmcEventPeriodDataEntry a, RmcEventPeriodDataEntry b)
			{
				long startDiff = a.Start - b.Start;
				return (startDiff >= 0) ? ((startDiff > 0) ? 1 : 0) : (-1);
			});
			return allMatchedEntry;
		}

		public static int GetDayOfTermID(int termID)
		{
			RmcEventPeriodDataEntry eventPeriodOfTermID = GetEventPeriodOfTermID(termID);
			if (eventPeriodOfTermID != null)
			{
				return eventPeriodOfTermID.Day;
			}
			return INVALID_DAY;
		}

		/// <summary>
		/// Uses GetEventPeriod's Start-to-Calculate range, so GetDay, GetTermID and
		/// IsInTheEventPeriod all treat the calculating window as part of the event.
		/// </summary>
		public static int GetDay(long time)
		{
			RmcEventPeriodDataEntry eventPeriod = GetEventPeriod(time);
			if (eventPeriod != null)
			{
				return eventPeriod.Day;
			}
			return INVALID_DAY;
		}

		public static int GetTermID(long time)
		{
			RmcEventPeriodDataEntry eventPeriod = GetEventPeriod(time);
			if (eventPeriod != null)
			{
				return eventPeriod.TermID;
			}
			return INVALID_TERM_ID;
		}

		/// <summary>
		/// Picks the earliest Start. The strict comparison keeps the first entry seen when starts
		/// tie. Returns null for an empty table.
		/// </summary>
		public static RmcEventPeriodDataEntry GetFirstPeriod()
		{
			RmcEventPeriodDataEntry firstPeriod = null;
			foreach (RmcEventPeriodDataEntry eventPeriod in RmcDaoAPI.EventPeriodData.Entries<RmcEventPeriodDataEntry>())
			{
				if (firstPeriod == null || firstPeriod.Start > eventPeriod.Start)
				{
					firstPeriod = eventPeriod;
				}
			}
			return firstPeriod;
		}

		/// <summary>
		/// Picks the period with the latest End, not the latest Calculate; GetFinalCalculatePeriod
		/// orders by Calculate instead.
		/// </summary>
		public static RmcEventPeriodDataEntry GetFinalPeriod()
		{
			RmcEventPeriodDataEntry finalPeriod = null;
			foreach (RmcEventPeriodDataEntry eventPeriod in RmcDaoAPI.EventPeriodData.Entries<RmcEventPeriodDataEntry>())
			{
				if (finalPeriod == null || finalPeriod.End < eventPeriod.End)
				{
					finalPeriod = eventPeriod;
				}
			}
			return finalPeriod;
		}

		public static RmcEventPeriodDataEntry GetFinalPeriodOfTheDay(int day)
		{
			List<RmcEventPeriodDataEntry> eventPeriodsOfTheDay = GetEventPeriodsOfTheDay(day);
			if (eventPeriodsOfTheDay.Count == 0)
			{
				return null;
			}
			RmcEventPeriodDataEntry finalPeriod = null;
			foreach (RmcEventPeriodDataEntry eventPeriod in eventPeriodsOfTheDay)
			{
				if (finalPeriod == null || finalPeriod.End < eventPeriod.End)
				{
					finalPeriod = eventPeriod;
				}
			}
			return finalPeriod;
		}

		public static bool IsFinalTerm(int termID)
		{
			RmcEventPeriodDataEntry finalPeriod = GetFinalPeriod();
			return finalPeriod != null && finalPeriod.TermID == termID;
		}

		public static bool IsFinalDay(int day)
		{
			RmcEventPeriodDataEntry finalPeriod = GetFinalPeriod();
			return finalPeriod != null && finalPeriod.Day == day;
		}

		/// <summary>
		/// An unknown term maps to INVALID_DAY, which is false here unless the final period's Day
		/// is itself -1.
		/// </summary>
		public static bool IsFinalDayTerm(int termID)
		{
			return IsFinalDay(GetDayOfTermID(termID));
		}

		/// <summary>
		/// The term's own day is looked up first, and the term is then compared with the period on
		/// that day that ends last.
		/// </summary>
		public static bool IsFinalTermOfTheDay(int termID)
		{
			RmcEventPeriodDataEntry finalPeriodOfTheDay = GetFinalPeriodOfTheDay(GetDayOfTermID(termID));
			return finalPeriodOfTheDay != null && finalPeriodOfTheDay.TermID == termID;
		}

		public static RmcEventPeriodDataEntry GetFirstPeriodOfTheDay(int day)
		{
			List<RmcEventPeriodDataEntry> eventPeriodsOfTheDay = GetEventPeriodsOfTheDay(day);
			if (eventPeriodsOfTheDay.Count == 0)
			{
				return null;
			}
			RmcEventPeriodDataEntry firstPeriod = null;
			foreach (RmcEventPeriodDataEntry eventPeriod in eventPeriodsOfTheDay)
			{
				if (firstPeriod == null || firstPeriod.Start > eventPeriod.Start)
				{
					firstPeriod = eventPeriod;
				}
			}
			return firstPeriod;
		}

		public static bool IsFirstTermOfTheDay(int termID)
		{
			RmcEventPeriodDataEntry firstPeriodOfTheDay = GetFirstPeriodOfTheDay(GetDayOfTermID(termID));
			return firstPeriodOfTheDay != null && firstPeriodOfTheDay.TermID == termID;
		}

		public static bool IsInTheEventPeriod(long time)
		{
			return GetDay(time) != INVALID_DAY;
		}

		public static bool IsOutOfEventPeriod(long time)
		{
			return GetDay(time) == INVALID_DAY;
		}

		public static RmcEventPeriodDataEntry GetFightingPeriod(long time)
		{
			return RmcDaoAPI.EventPeriodData.GetFirstMatchedEntry((RmcEventPeriodDataEntry data) => time >= data.Start && time <= data.End);
		}

		public static bool IsInFightingPeriod(long time)
		{
			RmcEventPeriodDataEntry fightingPeriod = GetFightingPeriod(time);
			return fightingPeriod != null;
		}

		/// <summary>
		/// Matches End through Calculate inclusive, which is the window after fighting closes.
		/// </summary>
		public static RmcEventPeriodDataEntry GetCaluculatePeriod(long time)
		{
			return RmcDaoAPI.EventPeriodData.GetFirstMatchedEntry((RmcEventPeriodDataEntry data) => time >= data.End && time <= data.Calculate);
		}

		public static RmcEventPeriodDataEntry GetFinalCalculatePeriod()
		{
			RmcEventPeriodDataEntry finalCalculatePeriod = null;
			foreach (RmcEventPeriodDataEntry eventPeriod in RmcDaoAPI.EventPeriodData.Entries<RmcEventPeriodDataEntry>())
			{
				if (finalCalculatePeriod == null || finalCalculatePeriod.Calculate < eventPeriod.Calculate)
				{
					finalCalculatePeriod = eventPeriod;
				}
			}
			return finalCalculatePeriod;
		}

		public static bool IsInCalculateTerm(long time)
		{
			RmcEventPeriodDataEntry caluculatePeriod = GetCaluculatePeriod(time);
			return caluculatePeriod != null;
		}

		public static RmcFeverState FeverState
		{
			get
			{
				return GetFeverState(RmcTime.Now);
			}
		}

		public static bool IsInFeverNow
		{
			get
			{
				return FeverState == RmcFeverState.Fever;
			}
		}

		public static bool IsBeforeFeverNow
		{
			get
			{
				return FeverState == RmcFeverState.BeforeFever;
			}
		}

		public static bool IsInFeverTime(long time)
		{
			return GetFeverState(time) == RmcFeverState.Fever;
		}

		public static bool IsBeforeFever(long time)
		{
			return GetFeverState(time) == RmcFeverState.BeforeFever;
		}

		public static RmcFevertimePeriodDataEntry GetFevertimePeriod(long time)
		{
			return RmcDaoAPI.FevertimePeriodData.GetFirstMatchedEntry((RmcFevertimePeriodDataEntry data) => time >= data.Start && time <= data.End);
		}

		/// <summary>
		/// Chooses the fever period with the smallest Start that is at or after time, so a period
		/// starting exactly at time qualifies. With bIsSameDayOnly, the result is dropped when the
		/// event days of time and of that Start differ. If both times are outside the event, both
		/// days are INVALID_DAY, so the period is kept.
		/// </summary>
		public static RmcFevertimePeriodDataEntry GetNextFevertimePeriod(long time, bool bIsSameDayOnly = false)
		{
			RmcFevertimePeriodDataEntry nextPeriod = null;
			foreach (RmcFevertimePeriodDataEntry fevertimePeriod in RmcDaoAPI.FevertimePeriodData.Entries<RmcFevertimePeriodDataEntry>())
			{
				if (fevertimePeriod.Start < time)
				{
					continue;
				}
				if (nextPeriod == null || fevertimePeriod.Start < nextPeriod.Start)
				{
					nextPeriod = fevertimePeriod;
				}
			}
			if (nextPeriod != null && bIsSameDayOnly)
			{
				int day = GetDay(time);
				int nextPeriodDay = GetDay(nextPeriod.Start);
				if (day != nextPeriodDay)
				{
					nextPeriod = null;
				}
			}
			return nextPeriod;
		}

		/// <summary>
		/// Returns Fever inside a fever period, with both ends inclusive. Otherwise it returns
		/// BeforeFever during the CloudyTimeLength before the next fever period on the same day.
		/// For example, if CloudyTimeLength were 600 and the next start 10000, times 9400 through
		/// 9999 would be BeforeFever. Any other time is Normal.
		/// </summary>
		public static RmcFeverState GetFeverState(long time)
		{
			RmcFevertimePeriodDataEntry fevertimePeriod = GetFevertimePeriod(time);
			if (fevertimePeriod != null)
			{
				return RmcFeverState.Fever;
			}
			RmcFevertimePeriodDataEntry nextFevertimePeriod = GetNextFevertimePeriod(time, true);
			if (nextFevertimePeriod != null && time >= nextFevertimePeriod.Start - RmcParams.CloudyTimeLength && time < nextFevertimePeriod.Start)
			{
				return RmcFeverState.BeforeFever;
			}
			return RmcFeverState.Normal;
		}

		/// <summary>
		/// Throws when the day has no periods. Otherwise it returns true once less than
		/// HideRankingTime remains before the End of the day's last period. After that End,
		/// timeLeft is negative, so the result stays true.
		/// </summary>
		public static bool IsInHideRankingTimeNow(int day)
		{
			RmcEventPeriodDataEntry finalPeriodOfTheDay = GetFinalPeriodOfTheDay(day);
			if (finalPeriodOfTheDay == null)
			{
				throw new System.Exception("Could not get Today's FinalPeriod!");
			}
			long timeLeft = finalPeriodOfTheDay.End - RmcTime.Now;
			return timeLeft < RmcParams.HideRankingTime;
		}

		/// <summary>
		/// Adds StartGatheringPointTime to the End of the day's last period. Returns 0 when the day
		/// has no periods.
		/// </summary>
		public static long PointGatheringTimeForTheDay(int day)
		{
			RmcEventPeriodDataEntry finalPeriodOfTheDay = GetFinalPeriodOfTheDay(day);
			if (finalPeriodOfTheDay == null)
			{
				return 0L;
			}
			return finalPeriodOfTheDay.End + RmcParams.StartGatheringPointTime;
		}

		/// <summary>
		/// Formats the day, term ID, fighting window and calculation deadline as local date-times
		/// for display.
		/// </summary>
		public static string ToString(RmcEventPeriodDataEntry entry)
		{
			return string.Format("開催日：{0}, 開催期間ID：{1}\n期間：{2} ~ {3}\n 計算締め切り {4}", entry.Day, entry.TermID, global::DateUtil.UnixTimeToLocalDateTime(entry.Start), global::DateUtil.UnixTimeToLocalDateTime(entry.End), global::DateUtil.UnixTimeToLocalDateTime(entry.Calculate));
		}

		public static string ToString(RmcFevertimePeriodDataEntry entry)
		{
			return string.Format("期間：{0} ~ {1}", global::DateUtil.UnixTimeToLocalDateTime(entry.Start), global::DateUtil.UnixTimeToLocalDateTime(entry.End));
		}

		public static string ToString(RmcUnixTimePeriod period)
		{
			return string.Format("期間：{0} ~ {1}", global::DateUtil.UnixTimeToLocalDateTime(period.Start), global::DateUtil.UnixTimeToLocalDateTime(period.End));
		}
	}
}
