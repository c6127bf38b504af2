/*
 * Reads one row linking a set to an enemy unit: a SetID, a byte UnitID and an EnemyUnitID. Each is
 * converted with Convert, so a missing column becomes 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldChainEnemyUnitSetMasterEntry : TeldaRel.Transaction.DaoEntry, IWarFieldEnemyUnitSetData
	{
		public WarFieldChainEnemyUnitSetMasterEntry() {}

		public WarFieldChainEnemyUnitSetMasterEntry(IDictionary dict) : base(dict) {}

		public uint SetID { get; private set; }

		public byte UnitID { get; private set; }

		public uint EnemyUnitID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			SetID = Convert.ToUInt32(dict["set_id"]);
			// unit_id must fit a byte; 256 or a negative value throws OverflowException.
			UnitID = Convert.ToByte(dict["unit_id"]);
			EnemyUnitID = Convert.ToUInt32(dict["enemy_unit_id"]);
		}
	}
}
