/*
 * Holds the scheduled event rows, built from a list or a dictionary, and adds no lookup beyond its
 * base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class EventScheduleMaster : TeldaRel.Transaction.ImmutableDaoBase<EventScheduleMasterEntry>
	{
		public EventScheduleMaster(IList list) : base(list) {}
		public EventScheduleMaster(IDictionary dict) : base(dict) {}

	}
}
