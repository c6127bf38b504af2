/*
 * Container of the player's event result entries, each a UserEventResultDataEntry, filled by the
 * base class from a list or a dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserEventResultData : TeldaRel.Transaction.MutableDaoBase<UserEventResultDataEntry>
	{
		public UserEventResultData(IList list) : base(list) {}
		public UserEventResultData(IDictionary dict) : base(dict) {}

	}
}
