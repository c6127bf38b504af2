/*
 * A loot record tied to a chain battle; it keeps every field of UserLootDataEntry and adds
 * ChainCount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserWarFieldChainLootDataEntry : UserLootDataEntry
	{
		public UserWarFieldChainLootDataEntry() {}

		public UserWarFieldChainLootDataEntry(IDictionary dict) : base(dict) {}

		/// <summary> A loot of the chain's battle number chainCount. </summary>
		public UserWarFieldChainLootDataEntry(uint chainCount, UserLootDataEntry loot) : base(loot) { ChainCount = chainCount; }

		public uint ChainCount { get; private set; }

		public override void Init(IDictionary dict)
		{
			// base.Init reads the shared loot columns; this class reads only chain_count, which
			// only this class can set.
			base.Init(dict);
			ChainCount = Convert.ToUInt32(dict["chain_count"]);
		}
	}
}
