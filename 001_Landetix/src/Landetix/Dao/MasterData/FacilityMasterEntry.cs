/*
 * One facility row: its name and text, the kind of facility, and four power-up flags for bow, gun,
 * horse and spear, all read by Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class FacilityMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public FacilityMasterEntry() {}

		public FacilityMasterEntry(IDictionary dict) : base(dict) {}

		public string Description { get; private set; }

		public int FacilityID { get; private set; }

		public FacilityMasterEntry.Type FacilityType { get; private set; }

		public bool IsPowerUpBow { get; private set; }

		public bool IsPowerUpGun { get; private set; }

		public bool IsPowerUpHorse { get; private set; }

		public bool IsPowerUpSpear { get; private set; }

		public string Name { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Description = Convert.ToString(dict["description"]);
			FacilityID = Convert.ToInt32(dict["facility_id"]);
			// The int is cast straight to Type, whose members count from 0: 0 is MoneyMaker, 1
			// MaterialMaker and 2 History. A value outside that range still casts without error,
			// and reordering the members would change what each stored number means.
			FacilityType = (FacilityMasterEntry.Type)Convert.ToInt32(dict["facility_type"]);
			IsPowerUpBow = Convert.ToBoolean(dict["is_power_up_bow"]);
			IsPowerUpGun = Convert.ToBoolean(dict["is_power_up_gun"]);
			IsPowerUpHorse = Convert.ToBoolean(dict["is_power_up_horse"]);
			IsPowerUpSpear = Convert.ToBoolean(dict["is_power_up_spear"]);
			Name = Convert.ToString(dict["name"]);
		}

		/// <summary> What a facility does: makes money, makes material, or (the castle's history) raises the player's limits and troops. </summary>
		public enum Type
		{
			MoneyMaker,
			MaterialMaker,
			History,
		}
	}
}
