/*
 * Typed collection of AttributeMasterEntry rows, built from a row list or one dictionary by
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
	public class AttributeMaster : TeldaRel.Transaction.ImmutableDaoBase<AttributeMasterEntry>
	{
		public AttributeMaster(IList list) : base(list) {}
		public AttributeMaster(IDictionary dict) : base(dict) {}

	}
}
