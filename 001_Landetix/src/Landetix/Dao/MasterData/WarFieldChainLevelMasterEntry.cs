using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldChainLevelMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public WarFieldChainLevelMasterEntry() {}

		public WarFieldChainLevelMasterEntry(IDictionary dict) : base(dict) {}

		public uint ChainLevel { get; private set; }

		public uint LevelGroup { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			ChainLevel = Convert.ToUInt32(dict["chain_level"]);
			LevelGroup = Convert.ToUInt32(dict["level_group"]);
		}
	}
}
