/*
 * Container of the player's event entries, one UserEventDataEntry each, filled by the base class
 * from a list or a dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserEventData : TeldaRel.Transaction.MutableDaoBase<UserEventDataEntry>
	{
		public UserEventData(IList list) : base(list) {}
		public UserEventData(IDictionary dict) : base(dict) {}

	}
}
