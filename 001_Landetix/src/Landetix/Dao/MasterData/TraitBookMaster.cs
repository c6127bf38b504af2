/*
 * Holds TraitBookMasterEntry rows in an ImmutableDaoBase, built from an IList or an IDictionary,
 * with no lookups of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class TraitBookMaster : TeldaRel.Transaction.ImmutableDaoBase<TraitBookMasterEntry>
	{
		public TraitBookMaster(IList list) : base(list) {}
		public TraitBookMaster(IDictionary dict) : base(dict) {}

	}
}
