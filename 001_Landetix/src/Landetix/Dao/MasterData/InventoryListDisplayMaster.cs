/*
 * A typed, read-only table of InventoryListDisplayMasterEntry rows. It adds no lookups, and both
 * constructors forward to ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class InventoryListDisplayMaster : TeldaRel.Transaction.ImmutableDaoBase<InventoryListDisplayMasterEntry>
	{
		public InventoryListDisplayMaster(IList list) : base(list) {}
		public InventoryListDisplayMaster(IDictionary dict) : base(dict) {}

	}
}
