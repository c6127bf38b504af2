/*
 * Collection of the player's facility entries, each a UserFacilityDataEntry, loaded by the base
 * container from a list or a dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserFacilityData : TeldaRel.Transaction.MutableDaoBase<UserFacilityDataEntry>
	{
		public UserFacilityData(IList list) : base(list) {}
		public UserFacilityData(IDictionary dict) : base(dict) {}

	}
}
