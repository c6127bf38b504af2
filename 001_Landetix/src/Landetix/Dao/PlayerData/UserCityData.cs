/*
 * Collection of the player's city entries, each a UserCityDataEntry, loaded by the base container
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
	public class UserCityData : TeldaRel.Transaction.MutableDaoBase<UserCityDataEntry>
	{
		public UserCityData(IList list) : base(list) {}
		public UserCityData(IDictionary dict) : base(dict) {}

	}
}
