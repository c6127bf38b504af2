/*
 * Collects the schedules that are open now and initializes every scheme of each one, returning
 * null rather than an empty list when none are open.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;
using TeldaRel.Localize;
using System.Runtime.CompilerServices;

namespace Landetix.Events {
public class EventDirector
{
	public EventDirector ()
	{}
		
	public static List<EventSchedule> InitializeAndRetrieveOpenEventSchedules()
	{
		var eventScheduleBuilder = new EventScheduleBuilder();
		var schedules = eventScheduleBuilder.BuildOpeningEventSchedules();

		if (schedules == null || schedules.Count == 0) {
			Debug.Log("Opening event schedule is not found.");
			return null;
		}

		// Repeated calls re-run Initialize, and the scheme overrides shown add one notification
		// strategy per call.
		foreach (var schedule in schedules) {
			foreach (var scheme in schedule.Schemes) {
				scheme.Initialize();
			}
		}

		return schedules;
	}
}
}
