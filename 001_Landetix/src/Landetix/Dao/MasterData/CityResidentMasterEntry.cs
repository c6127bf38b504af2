using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CityResidentMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public CityResidentMasterEntry() {}

		public CityResidentMasterEntry(IDictionary dict) : base(dict) {}

		public int ResidentNum { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			ResidentNum = Convert.ToInt32(dict["resident_num"]);
		}
	}
}
