/*
 * Ties a scenario's availability to the schedule of the PvP event whose entry names this
 * ScenarioID. The constructor looks the event up in the PvpEventMaster held by HeapManager and
 * builds an EventSchedule only when a nonzero event ID is found. Without a schedule the model
 * reports closed, zero remaining and no next opening. The open state comes from schedule.IsOpen(),
 * and remaining times are computed from the schedule's millisecond timestamps against unixTime in
 * seconds.
 */
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Events;
using System;

namespace Landetix.Model.Scenario
{
    public class PvpEventTimeLimitationModel : AbstractTimeLimitationModel
    {
        /// <summary>
        /// Null when no matching event entry exists, when its ID is 0, or when the builder returns
        /// nothing.
        /// </summary>
        private EventSchedule schedule;

        public PvpEventTimeLimitationModel(ScenarioScheduleMasterEntry master)
            : base(master)
        {

            // 0 means no event was found, and the schedule is not built in that case.
            UInt32 eventId = 0;
            PvpEventMaster pvpEventMaster = (PvpEventMaster)HeapManager.Get(typeof(PvpEventMaster).ToString());
            // ScenarioID is nullable on PvP entries, so entries without one are skipped before the
            // value comparison.
            PvpEventMasterEntry pvpEventMasterEntry = pvpEventMaster.GetFirstMatchedEntry(entry => entry.ScenarioID != null && entry.ScenarioID.Value == master.ScenarioID);
            if (pvpEventMasterEntry != null)
            {
                eventId = (UInt32)pvpEventMasterEntry.EventID;
            }

            if (eventId != 0)
            {
                EventSchedule eventSchedule = new EventScheduleBuilder().BuildByEventID(eventId, false);
                if (eventSchedule != null)
                {
                    schedule = eventSchedule;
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
            
            // ClosedAt is divided by 1000 to turn milliseconds into seconds. Example: 9,000,000 ms
            // against unixTime 8,000 gives 1,000 seconds.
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

            // If the close time is already reached, no later opening is reported.
            if ((UInt32)(schedule.ClosedAt / 1000) <= (UInt32)unixTime)
            {
                return null;
            }

            var sub = (UInt32)(schedule.OpenedAt / 1000) - (UInt32)unixTime;
            return new TimeSpan(0, 0, (Int32)sub);
        }
    }
}
