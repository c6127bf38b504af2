/*
 * A typed, read-only table of IdentificationMasterEntry rows with no lookups of its own, built by
 * ImmutableDaoBase from either input form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class IdentificationMaster : TeldaRel.Transaction.ImmutableDaoBase<IdentificationMasterEntry>
	{
		public IdentificationMaster(IList list) : base(list) {}
		public IdentificationMaster(IDictionary dict) : base(dict) {}

	}
}
