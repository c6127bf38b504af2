/*
 * Holds one limit break row. It carries the source character ID, a minimum and a maximum
 * experience value, a maximum level, unsigned caps for attack, defence, life and wisdom, and a
 * required item group ID. Init reads every value as unsigned 32-bit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class LimitBreakMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public LimitBreakMasterEntry() {}

		public LimitBreakMasterEntry(IDictionary dict) : base(dict) {}

		public uint ExpByLimitBreakLevelMax { get; private set; }

		public uint ExpByLimitBreakLevelMin { get; private set; }

		public uint LimitBreakAttackPMax { get; private set; }

		public uint LimitBreakDefensePMax { get; private set; }

		public uint LimitBreakLifePMax { get; private set; }

		public uint LimitBreakMaxLevel { get; private set; }

		public uint LimitBreakWisdomPMax { get; private set; }

		public uint RequiredItemGroupID { get; private set; }

		/// <summary>
		/// This is the field that LimitBreakMaster.FindByFromCharacterID compares against.
		/// </summary>
		public uint FromCharacterID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			FromCharacterID = Convert.ToUInt32(dict["from_character_id"]);
			// The minimum and maximum experience values come from separate keys and are read
			// independently of each other.
			ExpByLimitBreakLevelMax = Convert.ToUInt32(dict["exp_by_limit_break_level_max"]);
			ExpByLimitBreakLevelMin = Convert.ToUInt32(dict["exp_by_limit_break_level_min"]);
			LimitBreakAttackPMax = Convert.ToUInt32(dict["limit_break_attack_p_max"]);
			LimitBreakDefensePMax = Convert.ToUInt32(dict["limit_break_defense_p_max"]);
			LimitBreakLifePMax = Convert.ToUInt32(dict["limit_break_life_p_max"]);
			LimitBreakMaxLevel = Convert.ToUInt32(dict["limit_break_max_level"]);
			LimitBreakWisdomPMax = Convert.ToUInt32(dict["limit_break_wisdom_p_max"]);
			RequiredItemGroupID = Convert.ToUInt32(dict["required_item_group_id"]);
		}
	}
}
