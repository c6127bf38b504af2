using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class RmcSearchedOpponentDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public RmcSearchedOpponentDataEntry() {}

		public RmcSearchedOpponentDataEntry(IDictionary dict) : base(dict) {}

		public int SearchedFacilityDataList { get; private set; }

		public int SearchedMainUnitData { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			SearchedFacilityDataList = Convert.ToInt32(dict["searched_facility_data_list"]);
			SearchedMainUnitData = Convert.ToInt32(dict["searched_main_unit_data"]);
		}
	}
}
