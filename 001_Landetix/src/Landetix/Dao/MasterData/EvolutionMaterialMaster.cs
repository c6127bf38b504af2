/*
 * Holds the evolution material rows from a list or a dictionary; lookups go through the base class
 * only.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class EvolutionMaterialMaster : TeldaRel.Transaction.ImmutableDaoBase<EvolutionMaterialMasterEntry>
	{
		public EvolutionMaterialMaster(IList list) : base(list) {}
		public EvolutionMaterialMaster(IDictionary dict) : base(dict) {}

	}
}
