/*
 * One facility level row: what that level adds to the player's limits, the four stats Atk, Def, HP
 * and Int as floats, production figures, and the cost and time to level up. Init fills each
 * property from its snake_case key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class FacilityLevelMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public FacilityLevelMasterEntry() {}

		public FacilityLevelMasterEntry(IDictionary dict) : base(dict) {}

		public int AddCharacterNum { get; private set; }

		public int AddDeckCostMax { get; private set; }

		public int AddItemMax { get; private set; }

		public int AddStamina { get; private set; }

		public float Atk { get; private set; }

		public float Def { get; private set; }

		public int GenerateSpeed { get; private set; }

		public float HP { get; private set; }

		public float Int { get; private set; }

		public int Level { get; private set; }

		public int LevelUpMaterialCost { get; private set; }

		public int LevelUpMoneyCost { get; private set; }

		public int LevelUpTime { get; private set; }

		public int MaxStock { get; private set; }

		public int TextureIndex { get; private set; }

		public int FacilityID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// FacilityID comes from "facility_id" and is what FindByIdAndLevel matches on, apart
			// from ID, the row's own key.
			FacilityID = Convert.ToInt32(dict["facility_id"]);
			// Convert.ToInt32 rounds a fractional value to the nearest integer, with ties to even,
			// so 2.5 becomes 2 and 3.5 becomes 4.
			AddCharacterNum = Convert.ToInt32(dict["add_character_num"]);
			AddDeckCostMax = Convert.ToInt32(dict["add_deck_cost_max"]);
			AddItemMax = Convert.ToInt32(dict["add_item_max"]);
			AddStamina = Convert.ToInt32(dict["add_stamina"]);
			// The four stats use Convert.ToSingle, so a fractional value such as 1.25 is kept as
			// it is.
			Atk = Convert.ToSingle(dict["atk"]);
			Def = Convert.ToSingle(dict["def"]);
			GenerateSpeed = Convert.ToInt32(dict["generate_speed"]);
			HP = Convert.ToSingle(dict["hp"]);
			Int = Convert.ToSingle(dict["int"]);
			Level = Convert.ToInt32(dict["level"]);
			LevelUpMaterialCost = Convert.ToInt32(dict["level_up_material_cost"]);
			LevelUpMoneyCost = Convert.ToInt32(dict["level_up_money_cost"]);
			LevelUpTime = Convert.ToInt32(dict["level_up_time"]);
			MaxStock = Convert.ToInt32(dict["max_stock"]);
			TextureIndex = Convert.ToInt32(dict["texture_index"]);
		}
	}
}
