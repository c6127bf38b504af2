/*
 * Holds a list of scenario models and answers questions across it: which scenarios are unlocked,
 * the last usable one, and whether all are cleared.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Scenario {
    public class ScenarioListModel
    {
        private List<ScenarioModel> scenarioModels;

        public ScenarioListModel(List<ScenarioModel> scenarioModels)
        {
            // The list is stored by reference, so RemoveLockedScenario also changes the caller's
            // list.
            this.scenarioModels = scenarioModels;
        }

        public List<ScenarioModel> ScenarioModels
        {
            get { return scenarioModels; }
        }

        public void RemoveLockedScenario()
        {
            scenarioModels.RemoveAll(new Predicate<ScenarioModel>(delegate(ScenarioModel model)
                {
                    return model.IsLocked;
                }
            ));
        }

        /// <summary>
        /// The loop keeps overwriting while it scans. The result is therefore the last unlocked
        /// scenario without a time limit in list order, or null if none qualifies.
        /// </summary>
        public ScenarioModel GetNewestScenario()
        {
            ScenarioModel newestScenarioModel = null;

            foreach (ScenarioModel scenarioModel in ScenarioModels)
            {
                if (scenarioModel.IsLocked || scenarioModel.HasTimeLimitation())
                    continue;

                newestScenarioModel = scenarioModel;
            }

            return newestScenarioModel;
        }

        /// <summary>
        /// An empty list returns true here.
        /// </summary>
        public bool IsAllCleared()
        {
            foreach (ScenarioModel scenarioModel in scenarioModels)
            {
                if (!scenarioModel.IsCleared)
                    return false;
            }

            return true;
        }

        public bool IsAllClearedAboveEvaluation(uint evaluation)
        {
            // Unlike IsAllCleared, an empty list counts as not cleared and is logged.
            if (scenarioModels.Count == 0)
            {
                global::Debug.Log("this.scenarioModels.Count:" + scenarioModels.Count);
                return false;
            }

            foreach (ScenarioModel scenarioModel in scenarioModels)
            {
                if (!scenarioModel.IsClearedAboveEvaluation(evaluation))
                    return false;
            }

            return true;
        }
    }
}
