/*
 * A typed, read-only table of GlobalConfigMasterEntry rows with no lookups of its own. Both
 * constructors forward their input to ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class GlobalConfigMaster : TeldaRel.Transaction.ImmutableDaoBase<GlobalConfigMasterEntry>
	{
		public GlobalConfigMaster(IList list) : base(list) {}
		public GlobalConfigMaster(IDictionary dict) : base(dict) {}

	}
}
