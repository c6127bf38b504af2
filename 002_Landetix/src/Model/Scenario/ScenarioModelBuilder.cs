/*
 * Builds ScenarioModel objects from master rows or IDs and caches them by entrance resource and
 * scenario ID for the life of the builder. Building a scenario also builds its war-field list and
 * its time-limitation set. When the master names a lock scenario, that scenario is built first, so
 * a lock chain is built recursively and each link is reused from the cache afterwards. Overloads
 * without a resource use Stamina.
 */
using System.Collections.Generic;

using Landetix.Dao;
using Landetix.Dao.MasterData;
using Landetix.Model.WarField;

namespace Landetix.Model.Scenario
{
    public class ScenarioModelBuilder
    {
        private ScenarioMaster scenarioMasterDao;

        /// <summary>
        /// The outer key is the entrance resource cast to uint and the inner key is the scenario
        /// ID. One builder instance owns the cache, and nothing is ever removed from it.
        /// </summary>
        private Dictionary<uint, Dictionary<uint, ScenarioModel>> scenarioModelDictionary;

        public ScenarioModelBuilder()
        {
            scenarioMasterDao = (ScenarioMaster) TeldaRel.Transaction.HeapManager.Get(typeof(ScenarioMaster).ToString());
            this.scenarioModelDictionary = new Dictionary<uint, Dictionary<uint, ScenarioModel>>();
        }

        public ScenarioModel BuildFirstScenarioByWorldID(uint worldID)
        {
            return BuildFirstScenarioByWorldID(worldID, WarFieldEntranceResource.Stamina);
        }

        public ScenarioModel BuildFirstScenarioByWorldID(uint worldID, WarFieldEntranceResource warFieldEntranceResource)
        {
            // Picks the world's smallest scenario from the master DAO.
            ScenarioMasterEntry masterEntry = scenarioMasterDao.GetSmallestScenarioByWorldID(worldID);
            return BuildByScenarioMaster(masterEntry, warFieldEntranceResource);
        }

        public ScenarioModel BuildByScenarioID(uint scenarioID)
        {
            return BuildByScenarioID(scenarioID, WarFieldEntranceResource.Stamina);
        }

        public ScenarioModel BuildByScenarioID(uint scenarioID, WarFieldEntranceResource warFieldEntranceResource)
        {
            // The cache is checked first, so a hit skips the master lookup and the time-limitation
            // build.
            ScenarioModel scenarioModel = GetCache(scenarioID, warFieldEntranceResource);
            if (scenarioModel != null)
                return scenarioModel;

            return Build(CreateScenarioMasterEntry(scenarioID), CreateTimeLimitationModel(scenarioID, warFieldEntranceResource), warFieldEntranceResource);
        }

        public ScenarioModel BuildByScenarioMaster(ScenarioMasterEntry masterEntry)
        {
            return BuildByScenarioMaster(masterEntry, WarFieldEntranceResource.Stamina);
        }

        public ScenarioModel BuildByScenarioMaster(ScenarioMasterEntry masterEntry, WarFieldEntranceResource warFieldEntranceResource)
        {
            ScenarioModel scenarioModel = GetCache(masterEntry.ID, warFieldEntranceResource);
            if (scenarioModel != null)
                return scenarioModel;

            return Build(masterEntry, CreateTimeLimitationModel(masterEntry.ID, warFieldEntranceResource), warFieldEntranceResource);
        }

        private ScenarioMasterEntry CreateScenarioMasterEntry(uint scenarioID)
        {
            // This is a direct cast: a result that is not a ScenarioMasterEntry throws
            // InvalidCastException, while null passes through.
            ScenarioMasterEntry masterEntry =
                (ScenarioMasterEntry) scenarioMasterDao.GetEntry(scenarioID.ToString());

            return masterEntry;
        }

        private TimeLimitationSetModel CreateTimeLimitationModel(uint scenarioID, WarFieldEntranceResource warFieldEntranceResource)
        {
            // A new TimeLimitationSetModelBuilder is made per call; nothing here caches
            // time-limitation sets.
            return new TimeLimitationSetModelBuilder()
            .BuildByScenarioIDAndWarFieldEntranceResource(scenarioID, warFieldEntranceResource);
        }

        private ScenarioModel Build(
            ScenarioMasterEntry master,
            TimeLimitationSetModel timeLimitationSetModel, WarFieldEntranceResource warFieldEntranceResource)
        {
            // Checked again because the public entry points reach Build only after creating the
            // time-limitation set.
            ScenarioModel scenarioModel = GetCache(master.ID, warFieldEntranceResource);
            if (scenarioModel != null)
                return scenarioModel;

            WarFieldListModel warFieldListModel = new WarFieldListModelBuilder().BuildByScenarioID(master.ID, warFieldEntranceResource);

            uint lockScneraioID = master.LockScenarioID;
            ScenarioModel lockScenarioModel = null;
            if (lockScneraioID != 0)
            {
                // The lock scenario is always built with Stamina, whatever resource this scenario
                // uses, and it goes through the cache.
                lockScenarioModel = BuildByScenarioID(lockScneraioID);
            }

            scenarioModel = new ScenarioModel(master, timeLimitationSetModel, warFieldListModel, lockScenarioModel);
            // Registration happens only after the lock scenario is built, so the lock target
            // enters the cache before the scenario that depends on it.
            RegisterCache(master.ID, warFieldEntranceResource, scenarioModel);
            return scenarioModel;
        }

        private ScenarioModel GetCache(uint scenarioID, WarFieldEntranceResource warFieldEntranceReosurce)
        {
            // Both levels must contain the key; otherwise null signals a miss.
            if (this.scenarioModelDictionary.ContainsKey((uint) warFieldEntranceReosurce) &&
                this.scenarioModelDictionary[(uint) warFieldEntranceReosurce].ContainsKey(scenarioID))
            {
                return this.scenarioModelDictionary[(uint) warFieldEntranceReosurce][scenarioID];
            }
            return null;
        }

        private void RegisterCache(uint scenarioID, WarFieldEntranceResource warFieldEntranceResource, ScenarioModel scenarioModel)
        {
            if (!this.scenarioModelDictionary.ContainsKey((uint) warFieldEntranceResource))
            {
                this.scenarioModelDictionary[(uint) warFieldEntranceResource] = new Dictionary<uint, ScenarioModel>();
            }

            // The first model registered for a key wins; later ones are dropped.
            if (this.scenarioModelDictionary[(uint) warFieldEntranceResource].ContainsKey(scenarioID))
                return;

            this.scenarioModelDictionary[(uint) warFieldEntranceResource].Add(scenarioID, scenarioModel);
        }
    }
}
