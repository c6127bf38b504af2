/*
 * Marks the session checkpoint as Finalize, waits until the dirty DAO data has been saved, then
 * returns to the "Entrance" phase. Saving first means a relaunch in RmcSceneLaunchPhase resumes in
 * this phase.
 */
using System.Collections;
using Landetix.Model.RankMatch;

namespace Landetix.GameComponent.RankMatch {
    /// <summary>
    /// 終了フェイズ。
    /// </summary>
    public class RmcSceneFinalizePhase : RmcScenePhaseBase {
        public override void OnBegin(string prev) {
            StartCoroutine("PhaseLoop");
        }
        public override void OnFinish(string next) {
            StopCoroutine("PhaseLoop");
        }

        private IEnumerator PhaseLoop() {
            RmcSessionAPI.CheckPoint = RmcSessionCheckPoint.Finalize;
            yield return StartCoroutine(RmcDaoAPI.UpdateDirtyDaoAndWait());

            RmcScenePhaseStateMachine.Instance.Goto("Entrance");
        }
    }
}
