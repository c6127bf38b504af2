/*
 * Reads one war field enemy row: base and max values for atk, def, life and wis, capture settings,
 * drop lot, rarity, Name and link IDs. It also reads trait and resistance lists, which satisfy
 * ITraitHolderDataEntry and IResistanceHolderDataEntry. Every scalar goes through Convert, so a
 * missing column becomes 0. Signed columns such as CaptureMinimumRate accept negatives, while
 * unsigned ones such as CaptureRate throw OverflowException on them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldEnemyMasterEntry : TeldaRel.Transaction.DaoEntry, ITraitHolderDataEntry, IResistanceHolderDataEntry
	{
		public WarFieldEnemyMasterEntry() {}

		public WarFieldEnemyMasterEntry(IDictionary dict) : base(dict) {}

		public int AtkBase { get; private set; }

		public int AtkMax { get; private set; }

		public uint AttributeID { get; private set; }

		public uint BattleAIID { get; private set; }

		public uint BelongingTo { get; private set; }

		public int CaptureMinimumRate { get; private set; }

		public uint CaptureRate { get; private set; }

		public uint CaptureRateFailReductionValue { get; private set; }

		public uint CaptureRateReductionValue { get; private set; }

		public uint CharacterID { get; private set; }

		public uint CharacterTypeID { get; private set; }

		public int DefBase { get; private set; }

		public int DefMax { get; private set; }

		public uint JobID { get; private set; }

		public int LifeBase { get; private set; }

		public int LifeMax { get; private set; }

		public uint LotDropRate { get; private set; }

		public uint LotID { get; private set; }

		public uint LvMax { get; private set; }

		public string Name { get; private set; }

		public uint Rarity { get; private set; }

		public int WisBase { get; private set; }

		public int WisMax { get; private set; }

		public List<uint> TraitIDs { get; private set; }

		public uint[] ResistsTable { get; private set; }

		public override void Init(IDictionary dict)
		{
			// The lists are read first with as casts, so a missing or non-list column yields an
			// empty list instead of an exception. Element order is kept.
			TraitIDs = ((dict["trait_ids"] as IList) ?? new object[0]).Cast<object>().Select(Convert.ToUInt32).ToList();
			// ResistsTable is an array rather than a list, and its index positions come straight
			// from the order of resists_table.
			ResistsTable = ((dict["resists_table"] as IList) ?? new object[0]).Cast<object>().Select(Convert.ToUInt32).ToArray();
			// A failing conversion below throws out of Init after TraitIDs and ResistsTable are
			// already set.
			ID = Convert.ToUInt32(dict["id"]);
			AtkBase = Convert.ToInt32(dict["atk_base"]);
			AtkMax = Convert.ToInt32(dict["atk_max"]);
			AttributeID = Convert.ToUInt32(dict["attribute_id"]);
			BattleAIID = Convert.ToUInt32(dict["battle_aiid"]);
			BelongingTo = Convert.ToUInt32(dict["belonging_to"]);
			CaptureMinimumRate = Convert.ToInt32(dict["capture_minimum_rate"]);
			CaptureRate = Convert.ToUInt32(dict["capture_rate"]);
			CaptureRateFailReductionValue = Convert.ToUInt32(dict["capture_rate_fail_reduction_value"]);
			CaptureRateReductionValue = Convert.ToUInt32(dict["capture_rate_reduction_value"]);
			CharacterID = Convert.ToUInt32(dict["character_id"]);
			CharacterTypeID = Convert.ToUInt32(dict["character_type_id"]);
			DefBase = Convert.ToInt32(dict["def_base"]);
			DefMax = Convert.ToInt32(dict["def_max"]);
			JobID = Convert.ToUInt32(dict["job_id"]);
			LifeBase = Convert.ToInt32(dict["life_base"]);
			LifeMax = Convert.ToInt32(dict["life_max"]);
			LotDropRate = Convert.ToUInt32(dict["lot_drop_rate"]);
			LotID = Convert.ToUInt32(dict["lot_id"]);
			LvMax = Convert.ToUInt32(dict["lv_max"]);
			// Convert.ToString returns the value's text form, so a numeric name such as 12 loads
			// as "12".
			Name = Convert.ToString(dict["name"]);
			Rarity = Convert.ToUInt32(dict["rarity"]);
			WisBase = Convert.ToInt32(dict["wis_base"]);
			WisMax = Convert.ToInt32(dict["wis_max"]);
		}
	}
}
