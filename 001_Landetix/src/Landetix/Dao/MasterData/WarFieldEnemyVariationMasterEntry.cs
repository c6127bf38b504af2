using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldEnemyVariationMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public WarFieldEnemyVariationMasterEntry() {}

		public WarFieldEnemyVariationMasterEntry(IDictionary dict) : base(dict) {}

		public uint WarFieldEnemyID { get; private set; }

		public uint Lv { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Lv = Convert.ToUInt32(dict["lv"]);
			WarFieldEnemyID = Convert.ToUInt32(dict["war_field_enemy_id"]);
		}
	}
}
