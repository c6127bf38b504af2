/*
 * Holds WarFieldAreaMasterEntry rows and lists the areas whose WarFieldID equals a given war field
 * id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldAreaMaster : TeldaRel.Transaction.ImmutableDaoBase<WarFieldAreaMasterEntry>
	{
		public WarFieldAreaMaster(IList list) : base(list) {}
		public WarFieldAreaMaster(IDictionary dict) : base(dict) {}

		public List<WarFieldAreaMasterEntry> FindAllByWarFieldID(uint warFieldID)
		{
			// Matching is exact uint equality, so passing 0 selects the rows whose war_field_id
			// was null or 0.
			return GetAllMatchedEntry<WarFieldAreaMasterEntry>(e => e.WarFieldID == warFieldID);
		}

	}
}
