/*
 * Holds the player's helper records as a MutableDaoBase of UserHelperDataEntry, with only the list
 * and dictionary constructors and no lookups of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserHelperData : TeldaRel.Transaction.MutableDaoBase<UserHelperDataEntry>
	{
		public UserHelperData(IList list) : base(list) {}
		public UserHelperData(IDictionary dict) : base(dict) {}

	}
}
