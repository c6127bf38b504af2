/*
 * Answers phase questions for a single event ID. Each method looks the schedule up through a new
 * EventScheduleBuilder, which reads the shared cached schedule map, and returns false for a
 * disabled schedule.
 */
using TeldaRel.Transaction;

namespace Landetix.Events {
public class EventScheduleFacade 
{
	public EventScheduleFacade ()
	{}
		
	public static bool IsAfterOpened (uint id)
	{
		// With the default allowNotExists of false, an unknown id throws from BuildByEventID.
		var eventSchedule = new EventScheduleBuilder().BuildByEventID(id);
        if (eventSchedule == null) {
            return false;
        }
        
        return eventSchedule.IsEnabled && ScheduleUtil.IsAfterOpened(eventSchedule);
	}

    /// <summary>
    /// This overload passes the caller's time to ScheduleUtil instead of letting it pick one.
    /// </summary>
    public static bool IsAfterOpened(uint id, long time)
    {
		var eventSchedule = new EventScheduleBuilder().BuildByEventID(id);
        if (eventSchedule == null) {
            return false;
        }
        
        return eventSchedule.IsEnabled && ScheduleUtil.IsAfterOpened(eventSchedule, time);
    }

	public static bool IsAfterClosed (uint id)
	{
		var eventSchedule = new EventScheduleBuilder().BuildByEventID(id);
        if (eventSchedule == null) {
            return false;
        }
        
        return eventSchedule.IsEnabled && ScheduleUtil.IsAfterClosed(eventSchedule);
	}

	public static bool IsAfterClosed (uint id, long time)
	{
		var eventSchedule = new EventScheduleBuilder().BuildByEventID(id);
        if (eventSchedule == null) {
            return false;
        }
        
        return eventSchedule.IsEnabled && ScheduleUtil.IsAfterClosed(eventSchedule, time);
	}
}
}
