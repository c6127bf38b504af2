/*
 * One build-limit row that ties a facility, a castle level, a rank and a war field to a
 * BuildMaxCount value, read by Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class FacilityBuildMaxMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public FacilityBuildMaxMasterEntry() {}

		public FacilityBuildMaxMasterEntry(IDictionary dict) : base(dict) {}

		public int BuildMaxCount { get; private set; }

		public int CastleLevel { get; private set; }

		public int FacilityID { get; private set; }

		public int Rank { get; private set; }

		public uint WarFieldID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			BuildMaxCount = Convert.ToInt32(dict["build_max_count"]);
			CastleLevel = Convert.ToInt32(dict["castle_level"]);
			FacilityID = Convert.ToInt32(dict["facility_id"]);
			Rank = Convert.ToInt32(dict["rank"]);
			// WarFieldID is the only unsigned field: a negative "war_field_id" makes
			// Convert.ToUInt32 throw, while the int fields accept negatives.
			WarFieldID = Convert.ToUInt32(dict["war_field_id"]);
		}
	}
}
