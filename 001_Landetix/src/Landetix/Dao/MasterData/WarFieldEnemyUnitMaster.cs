/*
 * Holds war field enemy unit rows and returns every unit belonging to one war field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldEnemyUnitMaster : TeldaRel.Transaction.ImmutableDaoBase<WarFieldEnemyUnitMasterEntry>
	{
		public WarFieldEnemyUnitMaster(IList list) : base(list) {}
		public WarFieldEnemyUnitMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Matches on WarFieldID alone, so units of every area and side of that war field are
		/// returned together.
		/// </summary>
		public List<WarFieldEnemyUnitMasterEntry> FindAllByWarFieldID(uint warFieldID)
		{
			return GetAllMatchedEntry<WarFieldEnemyUnitMasterEntry>(e => e.WarFieldID == warFieldID);
		}

	}
}
