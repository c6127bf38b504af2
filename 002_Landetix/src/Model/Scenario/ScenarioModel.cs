/*
 * Presents one scenario. Display fields come straight from its master row, clear and new state
 * come from its war-field list, time-window queries go to its time-limitation set, and lock state
 * comes from another scenario. A scenario is locked while its lock target is not cleared, and it
 * counts as cleared only when it has war fields and all of them are cleared. ClearAllWarField
 * walks back up the lock chain, so clearing a locked scenario also clears what it depends on.
 */
using System;

using Landetix.Dao.MasterData;

using Landetix.Model.WarField;

using TeldaRel.Localize;

namespace Landetix.Model.Scenario
{
    public class ScenarioModel
    {
        private ScenarioMasterEntry scenarioMaster;
        private WarFieldListModel warFieldListModel;
        private TimeLimitationSetModel timeLimitationSetModel;
        /// <summary>
        /// Null means no lock dependency. ScenarioModelBuilder sets it when the master's
        /// LockScenarioID is nonzero.
        /// </summary>
        private ScenarioModel lockTargetScenarioModel;

        public ScenarioModel(ScenarioMasterEntry scenarioMaster, TimeLimitationSetModel timeLimitationSetModel,
            WarFieldListModel warFieldListModel, ScenarioModel lockTargetScenarioModel)
        {
            this.scenarioMaster = scenarioMaster;
            this.warFieldListModel = warFieldListModel;
            this.timeLimitationSetModel = timeLimitationSetModel;
            this.lockTargetScenarioModel = lockTargetScenarioModel;
        }

        public WarFieldListModel WarFieldListModel
        {
            get { return warFieldListModel; }
        }

        public uint ID
        {
            get { return scenarioMaster.ID; }
        }

        public uint WorldID
        {
            get { return scenarioMaster.WorldID; }
        }

        public string Title
        {
            get { return scenarioMaster.Title; }
        }

        public string Year
        {
            get { return scenarioMaster.Year; }
        }

        public uint? BannerSubTextureID
        {
            get
            {
                // Passes the master value through as uint, or null when the master has none.
                if (scenarioMaster.BannerSubTextureID.HasValue)
                    return (uint) scenarioMaster.BannerSubTextureID.Value;

                return null;
            }
        }

        public int PosX
        {
            get { return scenarioMaster.PosX; }
        }

        public int PosY
        {
            get { return scenarioMaster.PosY; }
        }

        public float MarkerPosX
        {
            get { return scenarioMaster.MarkerPosX; }
        }

        public float MarkerPosY
        {
            get { return scenarioMaster.MarkerPosY; }
        }

        public float CameraPosX
        {
            get { return scenarioMaster.CameraPosX; }
        }

        public float CameraPosY
        {
            get { return scenarioMaster.CameraPosY; }
        }

        public float CameraScale
        {
            get { return scenarioMaster.CameraScale; }
        }

        public uint? FirstTimeClaerReward
        {
            get { return scenarioMaster.FirstTimeClearReward; }
        }

        public uint DisplayOrder
        {
            // A null display order sorts as 0.
            get { return (scenarioMaster.DisplayOrder == null) ? 0 : (uint)scenarioMaster.DisplayOrder; }
        }

        public uint? LabelType
        {
            get { return scenarioMaster.LabelType; }
        }

        public string LabelTypeText
        {
            // The localization key ends in the label number, e.g. LabelType 3 gives
            // "limited_scenario.scenario_label_type_3". A null LabelType leaves the key ending in
            // the underscore.
            get { return Text.Get("limited_scenario.scenario_label_type_" + LabelType, new object[] { }); }
        }

        public bool WillBeAnnounced
        {
            get { return scenarioMaster.WillBeAnnounced; }
        }

        public bool IsLocked
        {
            get
            {
                if (lockTargetScenarioModel == null)
                    return false;

                // Depends on the target's IsCleared, so a target with no war fields keeps this
                // scenario locked.
                return !lockTargetScenarioModel.IsCleared;
            }
        }

        public bool IsCleared
        {
            get
            {
                // A scenario with no war fields never counts as cleared.
                if (warFieldListModel.WarFieldModels.Count == 0)
                    return false;

                return warFieldListModel.IsClearedAll();
            }
        }

        public bool IsClearedHalf
        {
            get
            {
                if (warFieldListModel.WarFieldModels.Count == 0)
                    return false;

                return warFieldListModel.IsClearedHalf();
            }
        }

        public bool IsNew
        {
            get
            {
                return warFieldListModel.HasNewWarField();
            }
        }

        /// <summary>
        /// There is no empty-list guard here, unlike IsCleared; the result for a scenario with no
        /// war fields comes from WarFieldListModel.
        /// </summary>
        public bool IsClearedAboveEvaluation(uint evaluation)
        {
            return warFieldListModel.IsClearedAllAboveEvaluation(evaluation);
        }

        public bool HasTimeLimitation()
        {
            return timeLimitationSetModel.HasTimeLimitation();
        }

        public bool IsInTimeLimitation(long unixTime)
        {
            return this.timeLimitationSetModel.IsInTimeLimitation(unixTime);
        }
        /// <summary>
        /// The exact complement of IsInTimeLimitation for the same time.
        /// </summary>
        public bool IsOutOfTimeLimitation(long unixTime)
        {
            return !this.timeLimitationSetModel.IsInTimeLimitation(unixTime);
        }

        public TimeSpan GetRemaining(long unixTime)
        {
            return timeLimitationSetModel.GetRemaining(unixTime);
        }

        public TimeSpan? GetNextOpenRemaining(long unixTime)
        {
            return timeLimitationSetModel.GetNextOpeningRemaining(unixTime);
        }

        public string BgmBankName
        {
            get { return scenarioMaster.BgmBankName; }
        }

        public string BgmEventName
        {
            get { return scenarioMaster.BgmEventName; }
        }

        /// <summary>
        /// Clears the lock chain first, recursively: if A is locked by B and B by C, clearing A
        /// clears C, then B, then A. A new builder is used each time, so the lock scenario is built
        /// without this scenario's cache and with Stamina.
        /// </summary>
        public void ClearAllWarField()
        {
            if (IsLocked)
            {
                uint lockScenarioID = scenarioMaster.LockScenarioID;
                // If the scenario is locked but no lock ID is recorded, this returns without
                // clearing its own war fields.
                if (lockScenarioID == 0)
                    return;

                ScenarioModelBuilder scenarioModelBuilder = new ScenarioModelBuilder();
                ScenarioModel lockScenarioModel = scenarioModelBuilder.BuildByScenarioID(lockScenarioID);

                lockScenarioModel.ClearAllWarField();
            }

            this.warFieldListModel.ClearAllWarField();
        }

        public WarFieldModel GetUnclearedNewWarField()
        {
            return this.warFieldListModel.GetUnclearedNewWarField();
        }

        public bool IsLastUnclearedWarField(WarFieldModel warFieldModel)
        {
            return this.WarFieldListModel.IsLastUnclearedWarField(warFieldModel);
        }

        public bool HasWorldID()
        {
            // A world ID of 0 means no world.
            return !(WorldID == 0);
        }
    }
}
