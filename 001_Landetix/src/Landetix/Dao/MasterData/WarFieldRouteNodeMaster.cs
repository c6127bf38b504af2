/*
 * Lets callers fetch the route nodes of one war field from the node master, keeping the entries
 * whose WarFieldID equals the given ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldRouteNodeMaster : TeldaRel.Transaction.ImmutableDaoBase<WarFieldRouteNodeMasterEntry>
	{
		public WarFieldRouteNodeMaster(IList list) : base(list) {}
		public WarFieldRouteNodeMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Matching goes through the base class's GetAllMatchedEntry.
		/// </summary>
		public List<WarFieldRouteNodeMasterEntry> FindAllByWarFieldID(uint warFieldID)
		{
			return GetAllMatchedEntry<WarFieldRouteNodeMasterEntry>(e => e.WarFieldID == warFieldID);
		}

	}
}
