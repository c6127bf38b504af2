/*
 * A typed table of LimitBreakMaterialMasterEntry rows with a lookup that collects every material
 * that belongs to a given clan ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class LimitBreakMaterialMaster : TeldaRel.Transaction.ImmutableDaoBase<LimitBreakMaterialMasterEntry>
	{
		public LimitBreakMaterialMaster(IList list) : base(list) {}
		public LimitBreakMaterialMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// The lookup matches on ClanID only, and every matching row is returned.
		/// </summary>
		public List<LimitBreakMaterialMasterEntry> FindByClanID(uint clanID)
		{
			return GetAllMatchedEntry<LimitBreakMaterialMasterEntry>(e => e.ClanID == clanID);
		}

	}
}
