/*
 * Decides whether a moment in local time falls inside a weekly window taken from a schedule master
 * entry, running from FromDayOfWeekType to ToDayOfWeekType, and how long remains until that window
 * closes or next opens. Without a time span the window covers whole days. With one, the entry's
 * StartTime and EndTime count minutes after local midnight and trim the first and last day.
 * IsInTimeLimitation gates the other two methods: GetRemaining returns zero when it is false, and
 * GetNextOpeningRemaining returns null when it is true. All day and clock arithmetic goes through
 * DateUtil in local time.
 */
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using System;

namespace Landetix.Model.Scenario
{
    public class DayOfWeekLimitationModel : AbstractTimeLimitationModel
    {
        private ScenarioScheduleMasterEntry master;
        /// <summary>
        /// When true, StartTime and EndTime narrow the start and end days. The constructor that
        /// takes only the entry leaves this false.
        /// </summary>
        private Boolean hasTimeSpan;

        public DayOfWeekLimitationModel(ScenarioScheduleMasterEntry master)
            : base(master)
        {
            this.master = master;
            this.hasTimeSpan = false;
        }

        /// <summary>
        /// Sets hasTimeSpan to true whatever the second argument holds. The builder passes true for
        /// DayOfWeekWithTimeSpan entries.
        /// </summary>
        public DayOfWeekLimitationModel(ScenarioScheduleMasterEntry master, Boolean hasTimeSpan)
        {
            this.master = master;
            this.hasTimeSpan = true;
        }

        public override Boolean HasTimeLimitation()
        {
            return true;
        }

        public override Boolean IsInTimeLimitation(Int64 unixTime)
        {
            // Whole-day membership test. Without a time span this is the final answer.
            Boolean result = DateUtil.ContainsDayOfWeekSpan(master.FromDayOfWeekType, master.ToDayOfWeekType, unixTime);
            if (!hasTimeSpan) { return result; }

            //当日が開始曜日の場合は開始時刻も調べる。
            //当日が終了曜日の場合は終了時刻も調べる。
            DayOfWeek dayOfWeek = DateUtil.GetDayOfWeekWithLocalTime(unixTime);
            // On any day other than the start day, the start check reuses the whole-day result, so
            // only the start day is cut by StartTime. Example: a Monday start with StartTime 540
            // fails at Monday 08:59 and passes at 09:00.
            Boolean fromTimeSpanResult = false, toTimeSpanResult = false;
            DateTime dateTime = DateUtil.UnixTimeToLocalDateTime(unixTime);
            DateTime startAt = DateUtil.StartDateTimeOfUnixTimeWithLocalTime(unixTime);
            //開始
            if (master.FromDayOfWeekType != dayOfWeek)
            {
                fromTimeSpanResult = result;
            }
            else
            {
                fromTimeSpanResult = startAt.AddMinutes(master.StartTime).CompareTo(dateTime) <= 0;
            }
            //終了
            if (master.ToDayOfWeekType != dayOfWeek)
            {
                toTimeSpanResult = result;
            }
            else
            {
                // On the end day the moment must be at or before midnight plus EndTime minutes, so
                // EndTime 1080 still counts 18:00 itself as inside.
                toTimeSpanResult = startAt.AddMinutes(master.EndTime).CompareTo(dateTime) >= 0;
            }

            return fromTimeSpanResult && toTimeSpanResult;
        }

        public override TimeSpan GetRemaining(Int64 unixTime)
        {
            if (!IsInTimeLimitation(unixTime)) { return new TimeSpan(0, 0, 0); }

            if (!hasTimeSpan)
                return DateUtil.RemainingTimeOfTheDayWithLocalTime(master.FromDayOfWeekType, master.ToDayOfWeekType, unixTime);

            DayOfWeek dayOfWeek = DateUtil.GetDayOfWeekWithLocalTime(unixTime);
            DateTime dateTime = DateUtil.UnixTimeToLocalDateTime(unixTime);
            DateTime startAt = DateUtil.StartDateTimeOfUnixTimeWithLocalTime(unixTime);
            DateTime endAt = startAt.AddMinutes(master.EndTime);
            // On the end day only the gap up to EndTime remains. On other days, the rest of the
            // span up to the day before the end day is added to EndTime minutes, which stand for
            // the open part of the end day.
            if (master.ToDayOfWeekType == dayOfWeek) {
                return endAt - dateTime;
            } else { 
                //"今日の残り+終了曜日までの時刻"
                return DateUtil.RemainingTimeOfTheDayWithLocalTime(master.FromDayOfWeekType,
                    DateUtil.GetPreviousDayOfWeek(master.ToDayOfWeekType),
                    unixTime)
                    + (endAt - startAt);
            }
        }

        public override TimeSpan? GetNextOpeningRemaining(Int64 unixTime)
        {
            if (IsInTimeLimitation(unixTime)) {
                return null;
            }

            if (!hasTimeSpan) {
                return null;
            }

            DayOfWeek dayOfWeek = DateUtil.GetDayOfWeekWithLocalTime(unixTime);
            DateTime dateTime = DateUtil.UnixTimeToLocalDateTime(unixTime);
            DateTime startAt = DateUtil.StartDateTimeOfUnixTimeWithLocalTime(unixTime);
            DateTime fromAt = startAt.AddMinutes(master.StartTime);
            // This point is reached only when outside the window. On the start day, a StartTime
            // already passed means this week's window is over, so the next opening is at the same
            // clock time seven days later.
            if (master.FromDayOfWeekType == dayOfWeek) {
                if(fromAt <= dateTime) {
                    DateTime nextAt = fromAt.AddDays(7);
                    return nextAt - dateTime;
                } else {
                    return fromAt - dateTime;
                }
            } else {
                //"今日の残り+開始時刻までの時刻"
                return DateUtil.RemainingTimeOfTheDayWithLocalTime(dayOfWeek,
                    DateUtil.GetPreviousDayOfWeek(master.FromDayOfWeekType),
                    unixTime)
                    + new TimeSpan(0, (int)master.StartTime, 0);
            }
        }
    }
}
