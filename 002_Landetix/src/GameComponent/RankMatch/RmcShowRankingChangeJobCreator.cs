/*
 * Builds a job that opens the ranking-change screen: it blocks touches, starts a fresh ranking
 * data retrieval, hands the still-loading retriever to the ranking UI controller with the points
 * earned and a close callback, then shows the screen one frame later and lifts the touch guard.
 */
using System;
using TeldaRel;
using System.Collections;
using Landetix.Model.RankMatch;
using Landetix.GameComponent.Common;
using Objects = System.Collections.Generic;

namespace Landetix.GameComponent.RankMatch
{
    public class RmcShowRankingChangeJobCreator
    {
        public RmcShowRankingChangeJobCreator()
        {
        }

        public IJob Create(uint acquiredPoint, Action onCloseRankingUI = null)
        {
            IJob job = new Job(ShowRankingChangeUI(acquiredPoint, onCloseRankingUI), "RmcShowRankingUI");
            return job;
        }

        private IEnumerator ShowRankingChangeUI(uint acquiredPoint, Action onCloseRankingUI)
        {
            TouchGuardManager.Guard("RmcShowRankingChangeJobCreaor.ShowRankingUI");
            
            // A new retriever on each run, because StartRetrieveRankingData throws on a second
            // call; the UI receives it while loading is still in progress and can check
            // HasFinishedRetrieving.
            var rankingDataRetriever = new RmcRankingDataRetriever();
            rankingDataRetriever.StartRetrieveRankingData();
            
            RmcUIController ui = RmcUIController.Instance;
            ui.UIRankingCtrl.SetupRankingChange(rankingDataRetriever, acquiredPoint, onCloseRankingUI);
            
            yield return null;
            ui.UIRankingCtrl.ShowRankingChange();
            // Uses the same key string as the Guard call above.
            TouchGuardManager.Unguard("RmcShowRankingChangeJobCreaor.ShowRankingUI");
            
            yield break;
        }
    }
}
