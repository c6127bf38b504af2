/*
 * Holds enemy variation rows and looks one up by enemy ID and Lv together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldEnemyVariationMaster : TeldaRel.Transaction.ImmutableDaoBase<WarFieldEnemyVariationMasterEntry>
	{
		public WarFieldEnemyVariationMaster(IList list) : base(list) {}
		public WarFieldEnemyVariationMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Inside the lambda, e.WarFieldEnemyID and e.Lv are the entry's properties, while the bare
		/// names are the method's parameters. The first entry matching both is returned.
		/// </summary>
		public WarFieldEnemyVariationMasterEntry FindByWarFieldEnemyIDAndLv(uint WarFieldEnemyID, uint Lv)
		{
			return GetFirstMatchedEntry<WarFieldEnemyVariationMasterEntry>(e => e.WarFieldEnemyID == WarFieldEnemyID && e.Lv == Lv);
		}

	}
}
