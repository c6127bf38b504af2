/*
 * Holds TraitBattleParameterMasterEntry rows in an ImmutableDaoBase, built from an IList or an
 * IDictionary, with no added lookups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class TraitBattleParameterMaster : TeldaRel.Transaction.ImmutableDaoBase<TraitBattleParameterMasterEntry>
	{
		public TraitBattleParameterMaster(IList list) : base(list) {}
		public TraitBattleParameterMaster(IDictionary dict) : base(dict) {}

	}
}
