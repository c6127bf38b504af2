/*
 * Builds the current event from a Unix time: a nonpositive time logs an error and gives null, and
 * any positive time gives a new NPCEvent.
 */
using System.Collections;
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;
using System.Runtime.CompilerServices;

namespace Landetix.Events {
public static class EventBuilder
{
	public static IEvent BuildCurrentEvent (long currentTime)
	{
		if (currentTime <= 0) {
			Debug.LogError("currentTime is too small");
			return null;
		}

		return new NPCEvent();
	}

	/// <summary>
	/// The callback runs on the coroutine's first step, not when this method is called.
	/// </summary>
	public static IEnumerator GetCurrentEventBuilder (System.Action<IEvent> callback)
	{
		var currentTime = DateUtil.UnixTime();
		var currentEvent = EventBuilder.BuildCurrentEvent(currentTime);
		callback(currentEvent);
		yield break;
	}
}
}
