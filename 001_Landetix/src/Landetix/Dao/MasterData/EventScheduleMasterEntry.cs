/*
 * One scheduled event row: its timestamps as 64-bit values, its enabled and result flags, and the
 * schemes it runs. Init first turns each element of the "schemes" list into an EventSchemeEntry
 * and then reads the scalar fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class EventScheduleMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public EventScheduleMasterEntry() {}

		public EventScheduleMasterEntry(IDictionary dict) : base(dict) {}

		public long AnnouncedAt { get; private set; }

		public long ClosedAt { get; private set; }

		public int EventID { get; private set; }

		public long ExpiredAt { get; private set; }

		public bool HasEventResult { get; private set; }

		public bool IsEnabled { get; private set; }

		public long OpenedAt { get; private set; }

		public List<EventSchemeEntry> Schemes { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// A new list is made on each Init, so a second call replaces the schemes instead of
			// adding to them.
			Schemes = new List<EventSchemeEntry>();
			// The "schemes" value must be a list: a non-list value fails the cast, and a null
			// value makes the foreach throw before the other fields are read.
			foreach (object scheme in (IList)dict["schemes"])
			{
				Schemes.Add(new EventSchemeEntry(scheme));
			}
			AnnouncedAt = Convert.ToInt64(dict["announced_at"]);
			ClosedAt = Convert.ToInt64(dict["closed_at"]);
			EventID = Convert.ToInt32(dict["event_id"]);
			ExpiredAt = Convert.ToInt64(dict["expired_at"]);
			HasEventResult = Convert.ToBoolean(dict["has_event_result"]);
			IsEnabled = Convert.ToBoolean(dict["is_enabled"]);
			OpenedAt = Convert.ToInt64(dict["opened_at"]);
		}
	
		/// <summary>
		/// One kind of event that the scheduled event holds, named as EventSchemeManager knows it.
		/// </summary>
		public class EventSchemeEntry
		{
			/// <summary>
			/// Takes either a dictionary with a "name" key or a bare value, so {"name":"raid"} and
			/// "raid" both give Name "raid".
			/// </summary>
			public EventSchemeEntry(object scheme)
			{
				IDictionary dict = scheme as IDictionary;
				Name = dict != null ? Convert.ToString(dict["name"]) : Convert.ToString(scheme);
			}

			public string Name { get; private set; }
		}
	}
}
