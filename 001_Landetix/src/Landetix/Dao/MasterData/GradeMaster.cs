/*
 * A typed, read-only table of GradeMasterEntry rows. Both constructors forward to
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
	public class GradeMaster : TeldaRel.Transaction.ImmutableDaoBase<GradeMasterEntry>
	{
		public GradeMaster(IList list) : base(list) {}
		public GradeMaster(IDictionary dict) : base(dict) {}

	}
}
