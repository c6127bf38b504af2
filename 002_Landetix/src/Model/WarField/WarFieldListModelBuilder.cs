/*
 * Builds WarFieldListModel instances from war field master entries fetched through HeapManager.
 * Entries are chosen by scenario ID, by taking all entries, or by taking only scenarios that carry
 * a world ID. Each entry becomes a WarFieldModel through a fresh WarFieldModelBuilder. The
 * entrance resource passed in, Stamina by default, decides whether the resulting models cost
 * stamina or tickets to enter.
 */
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using System.Collections.Generic;

namespace Landetix.Model.WarField
{
	public class WarFieldListModelBuilder
	{
		public WarFieldListModelBuilder ()
		{
		}

		public WarFieldListModel BuildByScenarioID(uint scenarioID){
			return BuildByScenarioID (scenarioID, WarFieldEntranceResource.Stamina);
		}
		
		public WarFieldListModel BuildByScenarioID(uint scenarioID, WarFieldEntranceResource warFieldEntranceResource){
			// The master table is looked up under its type's full name and then cast;
			// ScenarioMaster is fetched with the same key pattern below.
			WarFieldMaster warFieldMaster = (WarFieldMaster)HeapManager.Get(typeof(WarFieldMaster).ToString());

			List<WarFieldMasterEntry> warFieldMasters = warFieldMaster.FindAllByScenarioID(scenarioID);
			return BuildByWarFieldMasters (warFieldMasters, warFieldEntranceResource);

		}

		public WarFieldListModel BuildAll(WarFieldEntranceResource warFieldEntranceResource = WarFieldEntranceResource.Stamina){
			WarFieldMaster warFieldMaster = (WarFieldMaster)HeapManager.Get(typeof(WarFieldMaster).ToString());
			
			List<WarFieldMasterEntry> warFieldMasters = warFieldMaster.Entries<WarFieldMasterEntry>();
			return BuildByWarFieldMasters (warFieldMasters, warFieldEntranceResource);
		}

		/// <summary>
		/// Order follows the scenarios as GetAllHasWorldID returns them, then each scenario's war
		/// fields in FindAllByScenarioID order. A scenario with no war fields adds nothing.
		/// </summary>
		public WarFieldListModel BuildAllHasWorldID(WarFieldEntranceResource warFieldEntranceResource = WarFieldEntranceResource.Stamina){
			List<WarFieldModel> warFieldModelList = new List<WarFieldModel> ();
			WarFieldMaster warFieldMaster = (WarFieldMaster)HeapManager.Get(typeof(WarFieldMaster).ToString());
			ScenarioMaster scenarioMaster = (ScenarioMaster)HeapManager.Get (typeof(ScenarioMaster).ToString());

			List<ScenarioMasterEntry> scenarioMasterList = scenarioMaster.GetAllHasWorldID ();

			foreach (ScenarioMasterEntry scenarioMasterEntry in scenarioMasterList) {
				List<WarFieldMasterEntry> warFieldMasterList = warFieldMaster.FindAllByScenarioID(scenarioMasterEntry.ID);
				foreach(WarFieldMasterEntry warFieldMasterEntry in warFieldMasterList){
					WarFieldModel warFieldModel = new WarFieldModelBuilder ().BuildByWarFieldMaster (warFieldMasterEntry, warFieldEntranceResource);
					warFieldModelList.Add(warFieldModel);
				}
			}

			return new WarFieldListModel (warFieldModelList);
		}

		/// <summary>
		/// Keeps the input order, so the list model iterates the fields in the order the master
		/// lookup returned them.
		/// </summary>
		private WarFieldListModel BuildByWarFieldMasters(List<WarFieldMasterEntry> warFieldMasters, WarFieldEntranceResource warFieldEntranceResource){
			List<WarFieldModel> warFieldModels = new List<WarFieldModel>();
			foreach(WarFieldMasterEntry warFieldMasterEntry in warFieldMasters){
				WarFieldModel warFieldModel = new WarFieldModelBuilder().BuildByWarFieldMaster(warFieldMasterEntry, warFieldEntranceResource);
				warFieldModels.Add(warFieldModel);
			}
			return new WarFieldListModel(warFieldModels);
		}
		
	}
}
