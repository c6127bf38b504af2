/*
 * Decides whether scenario categories are locked for the player. World scenarios are never locked.
 * Reinforcement and event scenarios share one rule: they stay locked until scenario 1001 is at
 * least half cleared. Challenge war fields are locked while the user's rank is below 10, e.g. rank
 * 9 is locked and rank 10 is open.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.Scenario {
    public class ScenarioTypeLockChecker
    {
        public ScenarioTypeLockChecker()
        {
        }

        public bool CheckIfWorldScenarioLocked()
        {
            // 現状World解放はない。全員解放済み。
            // 将来的にWorld解放が入るかもしれないので利用箇所は消さない
            return false;
        }

        public bool CheckIfReinforcementScenarioLocked()
        {
            uint scenarioID = 1001;

            // A new builder per call means no cached models are shared between checks.
            ScenarioModelBuilder builder = new ScenarioModelBuilder();
            ScenarioModel scenarioModel = builder.BuildByScenarioID(scenarioID);

            return !scenarioModel.IsClearedHalf;
        }

        public bool CheckIfEventScenarioLocked()
        {
            uint scenarioID = 1001;

            ScenarioModelBuilder builder = new ScenarioModelBuilder();
            ScenarioModel scenarioModel = builder.BuildByScenarioID(scenarioID);

            return !scenarioModel.IsClearedHalf;
        }

        public bool CheckIfChallengeWarFieldLocked()
        {
            UserModel userModel = ModelFacade.Get<UserModel>();
            return (userModel.Rank < 10);
        }
    }
}
