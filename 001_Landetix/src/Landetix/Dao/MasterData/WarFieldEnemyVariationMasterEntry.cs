/*
 * Reads one variation row, which gives a war field enemy at a given Lv its own battle AI, drop
 * lot, traits and resistances, exposed through IWarFieldEnemyVariation.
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
	public class WarFieldEnemyVariationMasterEntry : TeldaRel.Transaction.DaoEntry, IWarFieldEnemyVariation
	{
		public WarFieldEnemyVariationMasterEntry() {}

		public WarFieldEnemyVariationMasterEntry(IDictionary dict) : base(dict) {}

		public uint WarFieldEnemyID { get; private set; }

		public uint Lv { get; private set; }

		public uint BattleAIID { get; private set; }

		public uint LotID { get; private set; }

		public uint LotDropRate { get; private set; }

		public List<uint> TraitIDs { get; private set; }

		public uint[] ResistsTable { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			BattleAIID = Convert.ToUInt32(dict["battle_aiid"]);
			LotID = Convert.ToUInt32(dict["lot_id"]);
			LotDropRate = Convert.ToUInt32(dict["lot_drop_rate"]);
			// Lists are handled as in WarFieldEnemyMasterEntry: a missing or non-list column gives
			// an empty list or array, and an element below 0 throws OverflowException.
			TraitIDs = ((dict["trait_ids"] as IList) ?? new object[0]).Cast<object>().Select(Convert.ToUInt32).ToList();
			ResistsTable = ((dict["resists_table"] as IList) ?? new object[0]).Cast<object>().Select(Convert.ToUInt32).ToArray();
			// Lv and WarFieldEnemyID form the lookup pair used by FindByWarFieldEnemyIDAndLv, and
			// missing columns make both 0.
			Lv = Convert.ToUInt32(dict["lv"]);
			WarFieldEnemyID = Convert.ToUInt32(dict["war_field_enemy_id"]);
		}
	}
}
