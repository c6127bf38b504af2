using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class RmcIDSearchedOpponentDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public RmcIDSearchedOpponentDataEntry() {}

		public RmcIDSearchedOpponentDataEntry(IDictionary dict) : base(dict) {}

		public bool IsValid { get; private set; }

		public int SearchedFacilityDataList { get; private set; }

		public int SearchedMainUnitData { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			IsValid = Convert.ToBoolean(dict["is_valid"]);
			SearchedFacilityDataList = Convert.ToInt32(dict["searched_facility_data_list"]);
			SearchedMainUnitData = Convert.ToInt32(dict["searched_main_unit_data"]);
		}
	}
}
