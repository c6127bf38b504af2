/*
 * Reads one chain map row: the war field it uses, its map group and weight, the enemy area list
 * and an optional boss area.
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
	public class WarFieldChainMapMasterEntry : TeldaRel.Transaction.DaoEntry, IWarFieldChainMapData
	{
		public WarFieldChainMapMasterEntry() {}

		public WarFieldChainMapMasterEntry(IDictionary dict) : base(dict) {}

		public uint WarFieldID { get; private set; }

		public uint MapGroup { get; private set; }

		public uint Weight { get; private set; }

		public List<uint> EnemyAreaIDs { get; private set; }

		public uint? BossAreaID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			WarFieldID = Convert.ToUInt32(dict["war_field_id"]);
			MapGroup = Convert.ToUInt32(dict["map_group"]);
			Weight = Convert.ToUInt32(dict["weight"]);
			// A null or missing column gives an empty list. Order and repeats are kept, unlike the
			// HashSet columns of the condition rows, and a non-list value throws
			// InvalidCastException.
			EnemyAreaIDs = ((IList)dict["enemy_area_i_ds"] ?? new object[0]).Cast<object>().Select(Convert.ToUInt32).ToList();
			// The value is null when the column is null or missing, so a null column stays
			// distinct from area 0.
			BossAreaID = dict["boss_area_id"] == null ? (uint?)null : Convert.ToUInt32(dict["boss_area_id"]);
		}
	}
}
