/*
 * A typed, read-only table of LootMasterEntry rows with no lookups of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class LootMaster : TeldaRel.Transaction.ImmutableDaoBase<LootMasterEntry>
	{
		public LootMaster(IList list) : base(list) {}
		public LootMaster(IDictionary dict) : base(dict) {}

	}
}
