/*
 * Ties a scenario's availability to the schedule of the NPC war field event linked to its
 * ScenarioID. The constructor finds that event through the master held by HeapManager and builds
 * an EventSchedule from it. When no schedule is built, the model reports closed, zero remaining
 * and no next opening. The open state comes from schedule.IsOpen() rather than from the unixTime
 * argument. Remaining times subtract unixTime, in seconds, from the schedule's millisecond
 * timestamps.
 */
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Events;
using System;

namespace Landetix.Model.Scenario
{
    public class NPCEventTimeLimitationModel : AbstractTimeLimitationModel
    {
        /// <summary>
        /// Stays null when the builder returns no schedule, and every method checks it first.
        /// </summary>
        private EventSchedule schedule;

        public NPCEventTimeLimitationModel(ScenarioScheduleMasterEntry master)
            : base(master)
        {
            EventNPCWarFieldMaster eventNpcWarFieldMaster = (EventNPCWarFieldMaster)HeapManager.Get(typeof(EventNPCWarFieldMaster).ToString());
            EventNPCWarFieldMasterEntry eventNpcWarFieldMasterEntry = eventNpcWarFieldMaster.FindByScenarioID(master.ScenarioID);
			EventSchedule eventSchedule = new EventScheduleBuilder().BuildByEventID(eventNpcWarFieldMasterEntry.EventID, false);
	        if (eventSchedule != null)
	        {
	            schedule = eventSchedule;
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
            
            // ClosedAt is in milliseconds, so it is divided by 1000 to match unixTime. Example:
            // ClosedAt 5,000,000 and unixTime 4,400 give 600 seconds.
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

            // Once the close time is reached or passed, there is no later opening to report.
            if ((UInt32)(schedule.ClosedAt / 1000) <= (UInt32)unixTime)
            {
                return null;
            }

            var sub = (UInt32)(schedule.OpenedAt / 1000) - (UInt32)unixTime;
            return new TimeSpan(0, 0, (Int32)sub);
        }
    }
}
