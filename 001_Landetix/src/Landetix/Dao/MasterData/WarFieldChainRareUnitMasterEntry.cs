/*
 * Reads one rare unit row of a war field chain from the server's dictionary: which enemy unit, the
 * map group it belongs to, and its draw weight, each converted to uint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldChainRareUnitMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public WarFieldChainRareUnitMasterEntry() {}

		public WarFieldChainRareUnitMasterEntry(IDictionary dict) : base(dict) {}

		public uint EnemyUnitID { get; private set; }

		public uint MapGroup { get; private set; }

		/// <summary> The unit's share in the draw among the rare units of its map group. </summary>
		public uint Weight { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			EnemyUnitID = Convert.ToUInt32(dict["enemy_unit_id"]);
			MapGroup = Convert.ToUInt32(dict["map_group"]);
			// Convert.ToUInt32 gives 0 for a null value and throws on a negative one.
			Weight = Convert.ToUInt32(dict["weight"]);
		}
	}
}
