/*
 * Finds the ending that belongs to a war field.
 */
using System.Collections;

namespace Landetix.Dao.MasterData
{
	public class ScenarioEndingMaster : TeldaRel.Transaction.ImmutableDaoBase<ScenarioEndingMasterEntry>
	{
		public ScenarioEndingMaster(IList list) : base(list) {}
		public ScenarioEndingMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Only the first row for the war field is returned, so one war field yields at most one
		/// ending.
		/// </summary>
		public ScenarioEndingMasterEntry FindByWarFieldID(uint warFieldID)
		{
			return GetFirstMatchedEntry<ScenarioEndingMasterEntry>(e => e.WarFieldID == warFieldID);
		}
	}
}
