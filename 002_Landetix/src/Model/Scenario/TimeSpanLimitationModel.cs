/*
 * Checks a window given as absolute times: StartTime and EndTime are compared directly with
 * unixTime, and both ends are inclusive. GetRemaining counts the seconds until EndTime.
 * GetNextOpeningRemaining counts the seconds until StartTime while the time is before the window,
 * and returns null once the window is past.
 */
using Landetix.Dao.MasterData;
using System;

namespace Landetix.Model.Scenario
{
    public class TimeSpanLimitationModel : AbstractTimeLimitationModel
    {
        private ScenarioScheduleMasterEntry master;

        public TimeSpanLimitationModel(ScenarioScheduleMasterEntry master)
            : base(master)
        {
            this.master = master;
        }

        public override Boolean HasTimeLimitation()
        {
            return true;
        }

        public override Boolean IsInTimeLimitation(Int64 unixTime)
        {
            // Example: with StartTime 1000 and EndTime 2000, 999 is outside, while 1000 and 2000
            // are both inside.
            return master.StartTime <= unixTime && master.EndTime >= unixTime;
        }

        public override TimeSpan GetRemaining(Int64 unixTime)
        {
            if (!IsInTimeLimitation(unixTime)) { return new TimeSpan(0, 0, 0); }

            var sub = master.EndTime - (UInt32)unixTime;
            return new TimeSpan(0, 0, (Int32)sub);
        }

        public override TimeSpan? GetNextOpeningRemaining(Int64 unixTime)
        {
            if(IsInTimeLimitation(unixTime)) {
                return null;
            }

            // After EndTime no later opening exists. Together with the check above, reaching the
            // subtraction means unixTime is before StartTime.
            if(unixTime > master.EndTime) {
                return null;
            }

            var sub = master.StartTime - (UInt32)unixTime;
            return new TimeSpan(0, 0, (Int32)sub);
        }
    }
}
