/*
 * Typed collection of AdventAreaMasterEntry rows, built by passing a list or one dictionary to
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
	public class AdventAreaMaster : TeldaRel.Transaction.ImmutableDaoBase<AdventAreaMasterEntry>
	{
		public AdventAreaMaster(IList list) : base(list) {}
		public AdventAreaMaster(IDictionary dict) : base(dict) {}

	}
}
