/*
 * Holds URLMasterEntry rows in an ImmutableDaoBase, built from an IList or an IDictionary, with no
 * added lookups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class URLMaster : TeldaRel.Transaction.ImmutableDaoBase<URLMasterEntry>
	{
		public URLMaster(IList list) : base(list) {}
		public URLMaster(IDictionary dict) : base(dict) {}

	}
}
