/*
 * Holds the war field event master rows and finds them by war field; the nested enum reuses the
 * model's numbers, so a master Type value casts straight to the model's type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldEventMaster : TeldaRel.Transaction.ImmutableDaoBase<WarFieldEventMasterEntry>
	{
		public WarFieldEventMaster(IList list) : base(list) {}
		public WarFieldEventMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Returns all matching rows, not just the first, since one war field can hold several
		/// events.
		/// </summary>
		public List<WarFieldEventMasterEntry> FindByWarFieldID(uint warFieldID)
		{
			return GetAllMatchedEntry<WarFieldEventMasterEntry>(e => e.WarFieldID == warFieldID);
		}

	


		/// <summary> The event types of the master's Type column, under the numbers of Landetix.Model.WarField.WarFieldEventType. </summary>
		public enum WarFieldEventType
		{
			/// <summary>
			/// Bound to the model's value, so the two enums cannot drift apart.
			/// </summary>
			GetLoot = Landetix.Model.WarField.WarFieldEventType.GetLoot
		}
	}
}
