/*
 * Builds a job that shows the normal ranking screen. Under a touch guard it starts a
 * RmcRankingDataRetriever, hands it with the close callback to the ranking controller, waits one
 * frame and shows the screen.
 */
using TeldaRel;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using System;
using System.Collections;

namespace Landetix.GameComponent.RankMatch
{
    /// <summary>
    /// ランキングを表示するジョブの生成器.
    /// </summary>
    public class RmcShowRankingUIJobCreator
    {
        /// <summary>
        /// [Constructor].
        /// </summary>
        public RmcShowRankingUIJobCreator()
        {
        }

        /// <summary>
        /// ジョブを生成する.
        /// </summary>
        /// <param name="onCloseRankingUI">画面が閉じられた時点で呼ばれるコールバック</param>
        public IJob Create(Action onCloseRankingUI = null)
        {
            IJob job = new Job(ShowRankingUI(onCloseRankingUI), "RmcShowRankingUI");
            return job;
        }

        private IEnumerator ShowRankingUI(Action onCloseRankingUI)
        {
            TouchGuardManager.Guard("RmcShowRankingUIJobCreator.ShowRankingUI");

            RmcRankingDataRetriever rankingDataRetriever = new RmcRankingDataRetriever();
            // Retrieval is started before the retriever is handed on, so the controller receives
            // an object that is already fetching. The coroutine does not wait for the fetch to
            // finish.
            rankingDataRetriever.StartRetrieveRankingData();

            var ui = RmcUIController.Instance;
            ui.UIRankingCtrl.SetupNormal(rankingDataRetriever, onCloseRankingUI);

            yield return null;

            // Showing happens one frame after setup.
            ui.UIRankingCtrl.ShowNormal(false, null);

            TouchGuardManager.Unguard("RmcShowRankingUIJobCreator.ShowRankingUI");
        }
    }
}
