/*
 * World models combine a world's master entry, its scenario list with unlock state, and its lock
 * target. The lock target comes from the first war field of the world's smallest scenario. If that
 * war field names a lock war field, the builder loads it, its scenario and the world holding that
 * scenario. The world stays locked until that war field is cleared. BuildToBeShownUnlock picks the
 * lowest world ID whose unlock dialog hasn't been shown, and returns it only if it isn't locked.
 */
using UnityEngine;

using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Model.WarField;
using Landetix.Model.Scenario;
using TeldaRel.Localize;

namespace Landetix.Model.World
{
    using ScenarioEntry = Dao.MasterData.ScenarioMasterEntry;

	public class WorldModel
	{
		private WorldMasterEntry worldMaster;
        private WarFieldModel lockTargetWarFieldModel;
        private ScenarioModel lockTargetScenarioModel;
        private WorldModel lockTargetWorldModel;

        public WorldModel(WorldMasterEntry worldMaster, WarFieldModel lockedTargetWarFieldModel, ScenarioModel lockedTargetScenarioModel, WorldModel lockedTargetWorldModel, ScenarioListModel scenarioListModel)
        {
            this.worldMaster = worldMaster;
            this.lockTargetWarFieldModel = lockedTargetWarFieldModel;
			this.lockTargetScenarioModel = lockedTargetScenarioModel;
			this.lockTargetWorldModel = lockedTargetWorldModel;
            this.scenarioListModel = scenarioListModel;
        }

        /// <summary>
        /// Declared after the constructor but set there; every scenario query goes through it.
        /// </summary>
        private ScenarioListModel scenarioListModel;
		public List<ScenarioModel> ScenarioListModel
		{
			get { return scenarioListModel.ScenarioModels; }
		}

        public uint ID
        {
            get { return worldMaster.ID; }
        }

        public string Title
        {
            get{ return worldMaster.Title; }
        }

        public uint CharacterID
        {
            get { return worldMaster.CharacterID; }
        }

        public string Description
        {
            get { return worldMaster.Description; }
        }

        public int TitleOffsetX
        {
            get { return worldMaster.TitleOffsetX; }
        }

        public uint? FirstTimeClearReward
        {
            get { return worldMaster.FirstTimeClearReward; }
        }

        public string BGMBankName
        {
            get { return worldMaster.BGMBankName; }
        }

        public string BGMEventName
        {
            get { return worldMaster.BGMEventName; }
        }

        public bool IsLocked()
        {
            // A world with no lock target is never locked.
            if (lockTargetWarFieldModel == null) { return false; }
            return !lockTargetWarFieldModel.IsCleared;
        }

        public bool IsCleared()
        {
            return this.scenarioListModel.IsAllCleared();
        }

        public ScenarioModel GetNewestScenario()
        {
            return this.scenarioListModel.GetNewestScenario();
        }

		public string GetUnlockText()
		{
            // With a lock target, the text names the lock target's world title and its scenario's
            // year.
            if (this.lockTargetWarFieldModel == null) { return Text.Get("none"); }
			
            return Text.Get("world.unlock_text", this.lockTargetWorldModel.Title, this.lockTargetScenarioModel.Year);
		}

        public bool IsAllClearAboveEvaluation(uint evaluation)
        {
            return scenarioListModel.IsAllClearedAboveEvaluation(evaluation);
        }
	}

	public class WorldModelBuilder
	{
        private WorldMaster worldMasterDao;
        private ScenarioMaster scenarioMasterDao;
        private WarFieldMaster warFieldMasterDao;

        private WarFieldModelBuilder warFieldModelBuilder;
        private ScenarioModelBuilder scenarioModelBuilder;
        private WorldModelBuilder worldModelBuilder;
        private UserWorldModelBuilder userWorldModelBuilder;

        private ScenarioListModelBuilder scenarioListModelBuilder;

        public WorldModelBuilder(WarFieldModelBuilder warFieldModelBuilder, ScenarioModelBuilder scenarioModelBuilder, ScenarioListModelBuilder scenarioListModelBuilder, UserWorldModelBuilder userWorldModelBuilder)
        {
            this.worldMasterDao = (WorldMaster)TeldaRel.Transaction.HeapManager.Get(typeof(WorldMaster).ToString());
            this.scenarioMasterDao = (ScenarioMaster)TeldaRel.Transaction.HeapManager.Get(typeof(ScenarioMaster).ToString());
            this.warFieldMasterDao = (WarFieldMaster)TeldaRel.Transaction.HeapManager.Get(typeof(WarFieldMaster).ToString());
            this.warFieldModelBuilder = warFieldModelBuilder;
            this.scenarioModelBuilder = scenarioModelBuilder;
            this.scenarioListModelBuilder = scenarioListModelBuilder;
            this.userWorldModelBuilder = userWorldModelBuilder;
        }

        public List<WorldModel> BuildAll()
        {
            var entries = this.worldMasterDao.Entries<WorldMasterEntry>();
            var models = new List<WorldModel>();
            entries.ForEach(entry => models.Add(this.BuildByWorldMasterEntry(entry)));
            return models;
        }

        public WorldModel BuildByWorldID(uint worldID)
        {
            // Master entries are keyed by the ID as a string; an unknown ID throws
            // KeyNotFoundException.
            var worldMasterEntry = (WorldMasterEntry)this.worldMasterDao.GetEntry(worldID.ToString());

            if (worldMasterEntry == null)
            {
                throw new KeyNotFoundException("WorldID: " + worldID + " is not found on master");
            }

            return this.BuildByWorldMasterEntry(worldMasterEntry);
        }

        public WorldModel BuildByWarFieldID(uint warFieldID)
        {
            // Resolves war field to scenario to world.
            var warfieldModel = this.warFieldModelBuilder.BuildByWarFieldID(warFieldID);
            var scenarioModel = this.scenarioModelBuilder.BuildByScenarioID(warfieldModel.ScenarioID);
            return this.BuildByWorldID(scenarioModel.WorldID);
        }

        public WorldModel BuildToBeShownUnlock()
        {
            var worldIDs = worldMasterDao.GetAllWorldIDs();
            worldIDs.Remove(WorldMaster.OdaWorldID);//おだノブナガモードはチェック対象から除外
            // This can create and insert user world records for worlds that have none yet.
            var userWorldModel = userWorldModelBuilder.BuildMinimumIsNotShownUnlockDialog(worldIDs);
            if(userWorldModel == null) {
                return null;
            }

            var worldModel = BuildByWorldID(userWorldModel.WorldID);
            // A locked candidate gives null rather than trying the next world ID.
            if (worldModel.IsLocked()) {
                return null;
            }

            return worldModel;
        }

        private WorldModel BuildByWorldMasterEntry(WorldMasterEntry worldMasterEntry)
        {
            WarFieldModel lockedTargetWarfieldModel = null;
            ScenarioModel lockedTargetScenarioModel = null;
            WorldModel lockedTargetWrldModel = null;

            var firstWarfield = this.GetFirstWarFieldByWorldID(worldMasterEntry.ID);

            // A world with no war field cannot be built and throws.
            if (firstWarfield == null)
            {
                throw new UnityEngine.UnityException("no warfield for this world: " + worldMasterEntry.ID);
            }
            var lockedTargetWarFieldID = firstWarfield.LockWarFieldID;

            // A lock war field ID of 0 means the world has no lock target.
            if (lockedTargetWarFieldID != 0)
            {
                lockedTargetWarfieldModel = this.warFieldModelBuilder.BuildByWarFieldID(lockedTargetWarFieldID);
                lockedTargetScenarioModel = this.scenarioModelBuilder.BuildByScenarioID(lockedTargetWarfieldModel.ScenarioID);
                // The lock target's world is built in full, including its own lock target, so lock
                // chains resolve recursively.
                lockedTargetWrldModel = this.BuildByWorldID(lockedTargetScenarioModel.WorldID);
            }

            return new WorldModel(worldMasterEntry, lockedTargetWarfieldModel, lockedTargetScenarioModel, lockedTargetWrldModel, this.scenarioListModelBuilder.BuildByWorldIDWithUnlocked(worldMasterEntry.ID));
        }

        private WarFieldMasterEntry GetFirstWarFieldByWorldID(uint worldID)
        {
            // Requires the world to have a scenario, since its ID is read without a check.
            var scenarioEntry = this.scenarioMasterDao.GetSmallestScenarioByWorldID(worldID);
            return this.warFieldMasterDao.GetSmallestByScenarioID(scenarioEntry.ID);
        }
	}
}
