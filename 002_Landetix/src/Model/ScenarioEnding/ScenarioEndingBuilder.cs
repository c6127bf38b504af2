/*
 * Looks up the scenario ending that a war field leads to and builds its model together with its
 * characters.
 */
using System.Collections.Generic;
using System.Linq;
using Landetix.Dao;
using Landetix.Dao.MasterData;

namespace Landetix.Model.ScenarioEnding
{
	public class ScenarioEndingBuilder
	{
		/// <summary>
		/// Null when winning the war field ends no scenario.
		/// </summary>
		public ScenarioEndingModel BuildByWarFieldID(uint warFieldID)
		{
			// A war field has at most one ending here, found by FindByWarFieldID.
			ScenarioEndingMasterEntry master = DaoFacade.GetDao<ScenarioEndingMaster>().FindByWarFieldID(warFieldID);
			if (master == null) { return null; }
			// Each character row of the ending becomes one ScenarioEndingCharacterModel, in the
			// order the DAO returns them.
			IList<ScenarioEndingCharacterModel> characters = DaoFacade.GetDao<ScenarioEndingCharacterMaster>()
				.FindByScenarioEndingID(master.ID)
				.Select(entry => new ScenarioEndingCharacterModel(entry))
				.ToList();
			return new ScenarioEndingModel(master, characters);
		}
	}
}
