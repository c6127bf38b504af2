/*
 * Holds the city resident rows and adds no lookups beyond those inherited from ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CityResidentMaster : TeldaRel.Transaction.ImmutableDaoBase<CityResidentMasterEntry>
	{
		public CityResidentMaster(IList list) : base(list) {}
		public CityResidentMaster(IDictionary dict) : base(dict) {}

	}
}
