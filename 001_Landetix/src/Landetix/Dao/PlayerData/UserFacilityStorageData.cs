/*
 * Collection of facilities held in storage, loaded by the base class from a list or a dictionary;
 * the entry constructor draws new IDs from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserFacilityStorageData : TeldaRel.Transaction.MutableDaoBase<UserFacilityStorageDataEntry>
	{
		public UserFacilityStorageData(IList list) : base(list) {}
		public UserFacilityStorageData(IDictionary dict) : base(dict) {}

	}
}
