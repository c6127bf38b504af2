/*
 * Wraps one event schedule master entry and exposes its timestamps both as raw values and as local
 * DateTimes, along with the event schemes built from the entry's scheme names. Each phase check
 * (announced, open, closed or in moratorium, after closed, expired) asks ScheduleUtil, with or
 * without an explicit time. Every check is false while the entry is disabled. IsClosed and
 * IsInMoratorium make the same check.
 */
using System.Collections.Generic;
using System.Linq;
using Landetix.Dao.MasterData;

namespace Landetix.Events
{
	public class EventSchedule : ISchedule
    {
        /// <summary>
        /// Raw timestamps are divided by this before conversion; integer division drops the
        /// remainder, so 5999 becomes 5.
        /// </summary>
        private static readonly int TimePerSeconds = 1000;
        public System.Collections.Generic.List<IEventScheme> Schemes { get; private set; }

		public EventScheduleMasterEntry Master { get; private set; }
		/// <summary>
		/// Every scheme name in the entry goes through EventSchemeManager.CreateEventScheme, so an
		/// unregistered name throws here and the schedule is not built.
		/// </summary>
		public EventSchedule (EventScheduleMasterEntry entry)
		{
			Master = entry;
            this.Schemes = Master.Schemes.Select(
                scheme => EventSchemeManager.CreateEventScheme(scheme.Name, this.Master.EventID)
            ).ToList();
		}

		public uint ID {
			get{ return Master.ID; }
		}

		public int EventID {
			get { return Master.EventID;}
		}

        public bool IsEnabled {
            get { return this.Master.IsEnabled; }
        }
		
		public long AnnouncedAt { 
			get { return Master.AnnouncedAt; }
		}

		public System.DateTime AnnounceDate {
			get { return DateUtil.UnixTimeToLocalDateTime(AnnouncedAt/TimePerSeconds); }
		}
		
		public long OpenedAt { 
			get { return Master.OpenedAt; }
		}

		public System.DateTime OpenDate { 
			get { return DateUtil.UnixTimeToLocalDateTime(OpenedAt/TimePerSeconds); }
		}
		
		public long ClosedAt { 
			get { return this.Master.ClosedAt; }
		}
		
		public System.DateTime CloseDate { 
			get { return DateUtil.UnixTimeToLocalDateTime(ClosedAt/TimePerSeconds); }
		}
		
		public long ExpiredAt { 
			get { return Master.ExpiredAt; }
		}

		public bool HasEventResult { 
			get { return Master.HasEventResult; }
		}
		
		public System.DateTime ExpireDate { 
			get { return DateUtil.UnixTimeToLocalDateTime(ExpiredAt/TimePerSeconds); }
		}

		/// <summary>イベントスキームを返します。実装の都合上、常に一つ目を返します</summary>
		public IEventScheme Scheme {
			get {
				// Throws when the entry had no scheme names, so callers can rely on a non-null
				// result.
				if (Schemes.Count == 0) {
					throw new System.Exception("EventScheme has no scheme");
				}

				return Schemes[0];
			}
		}
		
		/// <summary>
		/// The parameterless checks leave the reference time to ScheduleUtil, while each overload
		/// taking a long passes that time instead.
		/// </summary>
		public bool IsPreOpen ()
		{
			return this.IsEnabled && ScheduleUtil.IsInAnnouncement(this);
		}
		
		public bool IsPreOpen (long time)
		{
			return this.IsEnabled && ScheduleUtil.IsInAnnouncement(this, time);
		}

		public bool IsOpen ()
		{
			return this.IsEnabled && ScheduleUtil.IsIn(this);
		}
		
		public bool IsOpen (long time)
		{
			return this.IsEnabled && ScheduleUtil.IsIn(this, time);
		}

		public bool IsClosed ()
		{
			return this.IsEnabled && ScheduleUtil.IsInMoratorium(this);
		}
		
		public bool IsClosed (long time)
		{
			return this.IsEnabled && ScheduleUtil.IsInMoratorium(this, time);
		}
		
		public bool IsExpired ()
		{
			return this.IsEnabled && ScheduleUtil.IsAfterExpired(this);
		}
		
		public bool IsExpired (long time)
		{
			return this.IsEnabled && ScheduleUtil.IsAfterExpired(this, time);
		}
		
		public bool IsAfterClosed ()
		{
			return this.IsEnabled && ScheduleUtil.IsAfterClosed(this);
		}
		
		public bool IsAfterClosed (long time)
		{
			return this.IsEnabled && ScheduleUtil.IsAfterClosed(this, time);
		}
		
		public bool IsInMoratorium ()
		{
			return IsEnabled && ScheduleUtil.IsInMoratorium(this);
		}
		
		public bool IsInMoratorium (long time)
		{
			return IsEnabled && ScheduleUtil.IsInMoratorium(this, time);
		}

		/// <summary>
		/// Matches on each scheme's Type, so a schedule with several schemes is found by any of
		/// them.
		/// </summary>
		public bool SchemesContains (EventSchemeType eventSchemeType)
		{
			if (this.Schemes == null) {
				return false;
			}

			foreach (var scheme in this.Schemes) {
				if (scheme.Type == eventSchemeType) {
					return true;
				}
			}

			return false;
		}

		public override string ToString () {
			return string.Format ("[EventSchedule: Master={0}]", Master);
		}
	}
}
