/*
 * Reads one chain level row: rarity and unit-number bounds and a float range for the life
 * coefficient. All values come from Convert, so a missing column becomes 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldChainLevelMasterEntry : TeldaRel.Transaction.DaoEntry, IWarFieldChainLevelData
	{
		public WarFieldChainLevelMasterEntry() {}

		public WarFieldChainLevelMasterEntry(IDictionary dict) : base(dict) {}

		public uint ChainLevel { get; private set; }

		public uint LevelGroup { get; private set; }

		public uint MinRarity { get; private set; }

		public uint MaxRarity { get; private set; }

		public uint MinUnitNum { get; private set; }

		public uint MaxUnitNum { get; private set; }

		public float LifeCoeffMin { get; private set; }

		public float LifeCoeffMax { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			ChainLevel = Convert.ToUInt32(dict["chain_level"]);
			LevelGroup = Convert.ToUInt32(dict["level_group"]);
			// Min and max pairs are stored as read. Init does not compare them, so a row with
			// min_rarity 5 and max_rarity 3 loads unchanged.
			MinRarity = Convert.ToUInt32(dict["min_rarity"]);
			MaxRarity = Convert.ToUInt32(dict["max_rarity"]);
			MinUnitNum = Convert.ToUInt32(dict["min_unit_num"]);
			MaxUnitNum = Convert.ToUInt32(dict["max_unit_num"]);
			LifeCoeffMin = Convert.ToSingle(dict["life_coeff_min"]);
			LifeCoeffMax = Convert.ToSingle(dict["life_coeff_max"]);
		}
	}
}
