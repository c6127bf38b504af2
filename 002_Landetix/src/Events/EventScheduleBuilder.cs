/*
 * Selects event schedules by phase from one map of all schedules, which is built from the schedule
 * master data on first use and stored in HeapManager for later builders. Each Build method filters
 * that map with an EventSchedule phase check and returns a new list, empty rather than null when
 * nothing matches. The GetLatest methods pick, from such a list, the schedule with the largest
 * ClosedAt.
 */
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using System;

namespace Landetix.Events {
public class EventScheduleBuilder
{
	public EventScheduleBuilder ()
	{}

	public List<EventSchedule> BuildOpeningEventSchedules ()
	{
		var results = new List<EventSchedule>();
		var scheduleMap = FindAllEventSchedule();

		// Result order follows the dictionary's enumeration, not time or ID.
		foreach (var schedule in scheduleMap.Values) {
			if (schedule.IsOpen()) {
				results.Add(schedule);
			}
		}
		return results;
	}
	
	public List<EventSchedule> BuildOpeningEventSchedules (long time)
	{
		var results = new List<EventSchedule>();
		var scheduleMap = FindAllEventSchedule();
		
		foreach (var schedule in scheduleMap.Values) {
			if (schedule.IsOpen(time)) {
				results.Add(schedule);
			}
		}
		return results;
	}

	/// <summary>
	/// IsClosed checks the same moratorium phase as BuildInMoratoriumEventSchedules does.
	/// </summary>
	public List<EventSchedule> BuildClosedEventSchedules ()
	{
		var results = new List<EventSchedule>();
		var scheduleMap = FindAllEventSchedule();
		foreach (var schedule in scheduleMap.Values) {
			if (schedule.IsClosed()) {
				results.Add(schedule);
			}
		}
		return results;
	}

	public List<EventSchedule> BuildClosedEventSchedules (long time)
	{
		var results = new List<EventSchedule>();
		var scheduleMap = FindAllEventSchedule();
		foreach (var schedule in scheduleMap.Values) {
			if (schedule.IsClosed(time)) {
				results.Add(schedule);
			}
		}
		return results;
	}
	
	public List<EventSchedule> BuildAfterClosedEventSchedules ()
	{
		var results = new List<EventSchedule>();
		var scheduleMap = FindAllEventSchedule();
		foreach (var schedule in scheduleMap.Values) {
			if (schedule.IsAfterClosed()) {
				results.Add(schedule);
			}
		}
		return results;
	}
	
	public List<EventSchedule> BuildInMoratoriumEventSchedules ()
	{
		var results = new List<EventSchedule>();
		var scheduleMap = FindAllEventSchedule();
		foreach (var schedule in scheduleMap.Values) {
			if (schedule.IsInMoratorium()) {
				results.Add(schedule);
			}
		}
		return results;
	}
	
	public List<EventSchedule> BuildAfterClosedEventSchedules (long time)
	{
		var results = new List<EventSchedule>();
		var scheduleMap = FindAllEventSchedule();
		foreach (var schedule in scheduleMap.Values) {
			if (schedule.IsAfterClosed(time)) {
				results.Add(schedule);
			}
		}
		return results;
	}

	/// <summary>allowNotExistsがtrueの場合、取得失敗時に例外を投げず、nullを返します</summary>
	public EventSchedule BuildByEventID(uint id, bool allowNotExists = false)
	{
		var scheduleMap = FindAllEventSchedule();
		// Keys are EventIDs stored as int, so the uint id is cast; the lookup uses EventID, not
		// the master ID.
		if (!scheduleMap.ContainsKey((int)id)) {
			if (allowNotExists) {
				return null;
			}
			throw new System.Exception(string.Format("Event [id:{0}] was not found!", id));
		}
		return scheduleMap[(int)id];
	}

	/// <summary>
	/// 引数のIDとEventSchemeTypeを持つEventScheduleを返す。
	/// </summary>
	/// <param name="id">eventID</param>
	/// <param name="eventSchemeType">EventSchemeType</param>
	/// <param name="eventScheme">out引数。見つかれば結果がセットされます。</param>
	public EventSchedule BuildByEventIDAndSchemeType(uint id, EventSchemeType eventSchemeType, out IEventScheme eventScheme)
	{
		// A missing event gives null here instead of an exception, and both the return value and
		// eventScheme are then null.
		var eventSchedule = BuildByEventID(id, true);
		if (eventSchedule == null) {
			eventScheme = null;
			return null;
		}

		eventScheme = eventSchedule.Schemes.Find(scheme =>
		    scheme.Type == eventSchemeType
		);

		// When the event exists but has no scheme of this type, Find leaves eventScheme null and
		// the method returns null as well.
		if (eventScheme == null) {
			return null;
		}

		return eventSchedule;
	}

	
	private Dictionary<int, EventSchedule> FindAllEventSchedule ()
	{
		// Every builder instance uses this cache key, so all of them read the same map once it is
		// stored.
		var key = "EventSchedule";
		var scheduleMap = HeapManager.Get(key) as Dictionary<int, EventSchedule>;
		if (scheduleMap != null) {
			return scheduleMap;
		}

		scheduleMap = new Dictionary<int, EventSchedule>();
		var masterData = TeldaRel.Transaction.Dao.GetInstance<EventScheduleMaster>();
		masterData.ForEachEntry<EventScheduleMasterEntry>((entry) => {
			var instance = new EventSchedule(entry);
			// Dictionary.Add throws on a second entry with the same EventID, so the master data
			// must have unique event IDs.
			scheduleMap.Add(instance.EventID, instance);
		});
		// The map is stored only after every entry is built, so a throw above leaves nothing
		// cached and the next call retries.
		HeapManager.Add(key, scheduleMap);
		return scheduleMap;
	}

	/// <summary>
	/// もっと後に終了しているEventScheduleを返します。
	/// 該当するEventScheduleがない場合はnullを返します。
	/// 終了時刻が同一のEventScheduleが複数存在する場合はIDが大きいものを返します。
	/// </summary>
	public EventSchedule GetLatestClosedEventSchedule()
	{
		// Each GetLatest method goes through a Build method, so its first use also loads the map.
		var eventSchedules = BuildClosedEventSchedules();
		return this.GetLatestEventSchedule(eventSchedules);
	}
	
	/// <summary>
	/// もっと後に終了しているEventScheduleを返します。
	/// 該当するEventScheduleがない場合はnullを返します。
	/// 終了時刻が同一のEventScheduleが複数存在する場合はIDが大きいものを返します。
	/// </summary>
	public EventSchedule GetLatestHasEventResultInMoratoriumEventSchedule()
	{
		var eventSchedules = BuildInMoratoriumEventSchedules();
		var eventSchedulesListWithEventResult = new List<EventSchedule>();
		
		// Keeps only in-moratorium schedules that have an event result before picking the latest.
		foreach (var eventSchedule in eventSchedules) {
			if(eventSchedule.HasEventResult) {
				eventSchedulesListWithEventResult.Add(eventSchedule);
			}
		}
		
		return this.GetLatestEventSchedule(eventSchedulesListWithEventResult);
	}
	
	/// <summary>
	/// もっと後に終了しているEventScheduleを返します。
	/// 該当するEventScheduleがない場合はnullを返します。
	/// 終了時刻が同一のEventScheduleが複数存在する場合はIDが大きいものを返します。
	/// </summary>
	public EventSchedule GetLatestAfterClosedEventSchedule()
	{
		var eventSchedules = BuildAfterClosedEventSchedules();
		return this.GetLatestEventSchedule(eventSchedules);
	}
	
	/// <summary>
	/// もっと後に終了しているEventScheduleを返します。
	/// 該当するEventScheduleがない場合はnullを返します。
	/// 終了時刻が同一のEventScheduleが複数存在する場合はIDが大きいものを返します。
	/// </summary>
	private EventSchedule GetLatestEventSchedule(List<EventSchedule> schedules)
	{
		// Example: closed times 90 (ID 7), 100 (ID 3) and 100 (ID 5) give the ID 5 schedule; the
		// first element is compared with itself harmlessly.
		if (schedules.Count > 0) {
			var latestSchedule = schedules[0];
			foreach (var schedule in schedules) {
				if (latestSchedule.ClosedAt < schedule.ClosedAt) {
					latestSchedule = schedule;
				} else if (latestSchedule.ClosedAt == schedule.ClosedAt) {
					if (latestSchedule.ID < schedule.ID) {
						latestSchedule = schedule;
					}
				}
			}
			return latestSchedule;
		}
		
		return null;
	}
}
}
