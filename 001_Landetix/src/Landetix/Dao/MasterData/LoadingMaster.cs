/*
 * A typed, read-only table of LoadingMasterEntry rows. Both constructors forward to
 * ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class LoadingMaster : TeldaRel.Transaction.ImmutableDaoBase<LoadingMasterEntry>
	{
		public LoadingMaster(IList list) : base(list) {}
		public LoadingMaster(IDictionary dict) : base(dict) {}

	}
}
