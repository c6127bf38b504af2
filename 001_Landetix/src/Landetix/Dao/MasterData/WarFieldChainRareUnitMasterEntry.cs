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

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			EnemyUnitID = Convert.ToUInt32(dict["enemy_unit_id"]);
		}
	}
}
