/*
 * Builds ScenarioListModel instances from scenario master rows selected by all, by type, by world
 * ID, or by having a world ID. Each row goes through the shared ScenarioModelBuilder, whose cache
 * returns the same model object for repeated builds of the same scenario and entrance resource.
 * Builds that take no resource use Stamina. The world-ID builds drop time-limited scenarios, and
 * the unlocked variant then also removes locked ones; the other builds keep every row.
 */
using System;
using System.Collections.Generic;

using Landetix.Dao;
using Landetix.Dao.MasterData;
using Landetix.Model.WarField;

namespace Landetix.Model.Scenario
{
    public class ScenarioListModelBuilder
    {
        /// <summary>
        /// Injected and shared across all build calls, so its per-resource cache lasts as long as
        /// this builder.
        /// </summary>
        private ScenarioModelBuilder scenarioModelBuilder;
        private ScenarioMaster scenarioMasterDao;

        public ScenarioListModelBuilder(ScenarioModelBuilder scenarioModelBuilder)
        {
            this.scenarioModelBuilder = scenarioModelBuilder;
            // The master DAO is read from the heap manager by its type name.
            scenarioMasterDao = (ScenarioMaster) TeldaRel.Transaction.HeapManager.Get(typeof(ScenarioMaster).ToString());
        }

        public ScenarioListModel BuildAll()
        {
            List<ScenarioMasterEntry> masterList = scenarioMasterDao.Entries<ScenarioMasterEntry>();

            return BuildByScenarioMasterList(masterList, WarFieldEntranceResource.Stamina);
        }

        public ScenarioListModel BuildByScenarioTypeName(ScenarioTypeName scenarioTypeName)
        {
            return BuildByScenarioTypeNameAndWarFieldEntranceResource(scenarioTypeName, WarFieldEntranceResource.Stamina);
        }

        public ScenarioListModel BuildByScenarioTypeNameAndWarFieldEntranceResource(ScenarioTypeName scenarioTypeName, WarFieldEntranceResource warFieldEntranceResource)
        {
            List<ScenarioMasterEntry> masterList = scenarioMasterDao.GetByScenarioType(scenarioTypeName);

            return BuildByScenarioMasterList(masterList, warFieldEntranceResource);
        }

        public ScenarioListModel BuildAllHasWorldID()
        {
            List<ScenarioMasterEntry> masterList = scenarioMasterDao.GetAllHasWorldID();

            return BuildByScenarioMasterList(masterList, WarFieldEntranceResource.Stamina);
        }

        /// <summary>
        /// Uses the single-argument BuildByScenarioMaster, so models are built with Stamina.
        /// Scenarios with a time limitation are skipped, but locked ones remain.
        /// </summary>
        public ScenarioListModel BuildByWorldID(uint worldID)
        {
            List<ScenarioModel> scenarioModels = new List<ScenarioModel>();

            ScenarioMaster scenarioMaster = (ScenarioMaster) TeldaRel.Transaction.HeapManager.Get(typeof(ScenarioMaster).ToString());
            List<ScenarioMasterEntry> masterList = scenarioMaster.GetByWorldID(worldID);
            masterList.ForEach(new Action<ScenarioMasterEntry>(delegate(ScenarioMasterEntry master)
                {
                    ScenarioModel scenarioModel = scenarioModelBuilder.BuildByScenarioMaster(master);

                    if (!scenarioModel.HasTimeLimitation())
                    {
                        scenarioModels.Add(scenarioModel);
                    }
                }
            ));

            return new ScenarioListModel(scenarioModels);
        }

        public ScenarioListModel BuildByWorldIDWithUnlocked(uint worldID)
        {
            ScenarioListModel scenarioListModel = BuildByWorldID(worldID);

            // Locking is judged after building, from each lock target's clear state.
            scenarioListModel.RemoveLockedScenario();

            return scenarioListModel;
        }

        /// <summary>
        /// Keeps every row, including time-limited and locked scenarios, in master-list order.
        /// </summary>
        private ScenarioListModel BuildByScenarioMasterList(List<ScenarioMasterEntry> masterList, WarFieldEntranceResource warFieldEntranceResource)
        {
            List<ScenarioModel> scenarioModels = new List<ScenarioModel>();
            masterList.ForEach(new Action<ScenarioMasterEntry>(delegate(ScenarioMasterEntry master)
                {
                    ScenarioModel scenarioModel = scenarioModelBuilder.BuildByScenarioMaster(master, warFieldEntranceResource);
                    scenarioModels.Add(scenarioModel);
                }
            ));

            return new ScenarioListModel(scenarioModels);
        }
    }
}
