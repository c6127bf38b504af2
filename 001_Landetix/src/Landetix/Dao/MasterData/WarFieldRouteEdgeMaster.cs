/*
 * Lets callers fetch the route edges of one war field out of the full edge master, keeping the
 * entries whose WarFieldID matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldRouteEdgeMaster : TeldaRel.Transaction.ImmutableDaoBase<WarFieldRouteEdgeMasterEntry>
	{
		public WarFieldRouteEdgeMaster(IList list) : base(list) {}
		public WarFieldRouteEdgeMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Filtering goes through the base class's GetAllMatchedEntry.
		/// </summary>
		public List<WarFieldRouteEdgeMasterEntry> FindAllByWarFieldID(uint warFieldID)
		{
			return GetAllMatchedEntry<WarFieldRouteEdgeMasterEntry>(e => e.WarFieldID == warFieldID);
		}

	}
}
