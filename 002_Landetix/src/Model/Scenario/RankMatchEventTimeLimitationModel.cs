/*
 * Ties a scenario's availability to the schedule of the rank match event whose entry carries this
 * ScenarioID. The master comes from Dao.GetInstance, and a missing master or missing entry leaves
 * the schedule null. With a null schedule the model reports closed, zero remaining and no next
 * opening. Otherwise the open state comes from schedule.IsOpen(), and remaining times compare the
 * schedule's millisecond timestamps with unixTime in seconds.
 */
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Events;
using System;

namespace Landetix.Model.Scenario
{
    public class RankMatchEventTimeLimitationModel : AbstractTimeLimitationModel
    {
        private EventSchedule schedule;

        public RankMatchEventTimeLimitationModel(ScenarioScheduleMasterEntry master)
            : base(master)
        {
            // The master may be absent, so it is null-checked before the lookup.
            RankMatchEventMaster rankMatchEventMaster = TeldaRel.Transaction.Dao.GetInstance<RankMatchEventMaster>();
            if (rankMatchEventMaster != null)
            {
                RankMatchEventMasterEntry rankMatchEventMasterEntry =  rankMatchEventMaster.GetFirstMatchedEntry(data => data.ScenarioID == master.ScenarioID);
                if (rankMatchEventMasterEntry != null)
                {
                    // Assigned directly, so the schedule is null whenever the builder returns
                    // null.
                    schedule = new EventScheduleBuilder().BuildByEventID(rankMatchEventMasterEntry.EventID, false);
                }
            }
        }

        public override Boolean HasTimeLimitation()
        {
            return true;
        }

        public override Boolean IsInTimeLimitation(Int64 unixTime)
        {
            if (schedule == null)
            {
                return false;
            }

            // The unixTime argument is not consulted here, only the schedule's own open state.
            return schedule.IsOpen();
        }

        public override TimeSpan GetRemaining(Int64 unixTime)
        {
            if (schedule == null)
            {
                return new TimeSpan(0);
            }

            if (!IsInTimeLimitation(unixTime))
            {
                return new TimeSpan(0, 0, 0);
            }
            
            // Converts ClosedAt from milliseconds to seconds before subtracting. Example:
            // 3,600,000 ms against unixTime 3,000 gives 600 seconds.
            var sub = (UInt32)(schedule.ClosedAt / 1000) - (UInt32)unixTime;
            return new TimeSpan(0, 0, (Int32)sub);
        }

        public override TimeSpan? GetNextOpeningRemaining(Int64 unixTime)
        {
            if(schedule == null) {
                return null;
            }

            if(IsInTimeLimitation(unixTime)) {
                return null;
            }

            // Past the close time there is no next opening to report.
            if ((UInt32)(schedule.ClosedAt / 1000) <= (UInt32)unixTime)
            {
                return null;
            }

            var sub = (UInt32)(schedule.OpenedAt / 1000) - (UInt32)unixTime;
            return new TimeSpan(0, 0, (Int32)sub);
        }
    }
}
