/*
 * Holds SpecialFeatureMasterEntry rows in an ImmutableDaoBase built from an IList or an
 * IDictionary, and defines nothing beyond the inherited members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class SpecialFeatureMaster : TeldaRel.Transaction.ImmutableDaoBase<SpecialFeatureMasterEntry>
	{
		public SpecialFeatureMaster(IList list) : base(list) {}
		public SpecialFeatureMaster(IDictionary dict) : base(dict) {}

	}
}
