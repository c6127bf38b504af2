/*
 * Container for the player's main UserDataEntry record, loaded by the base class from a list or a
 * dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserData : TeldaRel.Transaction.MutableDaoBase<UserDataEntry>
	{
		public UserData(IList list) : base(list) {}
		public UserData(IDictionary dict) : base(dict) {}

	}
}
