/*
 * Builds a job that shows the player's own ranking position in hidden form. The job's coroutine
 * runs under a touch guard and reads the user record and this event's score record from the heap.
 * It adds the point total for the day derived from the session's term and builds a ranking user
 * model from these. It then sets up the ranking controller, waits one frame and shows the hidden
 * position.
 */
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.RankMatch;
using System;
using System.Collections;

namespace Landetix.GameComponent.RankMatch
{
    /// <summary>
    /// ランキングを隠匿状態で表示するジョブの生成器.
    /// </summary>
    public class RmcShowRankingHiddenJobCreator
    {
        /// <summary>
        /// Set each time a created job runs, so it holds the model of the most recent run.
        /// </summary>
        private RmcRankingUserModel myRankingUserModel;

        /// <summary>
        /// [Constructor].
        /// </summary>
        public RmcShowRankingHiddenJobCreator()
        {            
        }

        /// <summary>
        /// ジョブを生成する.
        /// </summary>
        /// <param name="onCloseRankingUI">画面が閉じられた時点で呼ばれるコールバック</param>
        public IJob Create(long finalPeriodRemainingTime, Action onCloseRankingUI = null)
        {
            // The iterator body does not run here; its heap lookups and exceptions happen only
            // when the job advances the enumerator.
            IJob job = new Job(ShowRankingHidden(finalPeriodRemainingTime, onCloseRankingUI), "RmcShowRankingHidden");  
            return job;
        }

        private IEnumerator ShowRankingHidden(long finalPeriodRemainingTime, Action onCloseRankingUI)
        {
            // The guard is released when this coroutine ends, whether normally or by an exception
            // thrown below.
            TouchGuardManager.Guard("RmcShowRankingHiddenJobCreator.ShowRankingHidden");
            try
            {

            var userDataDao = HeapManager.Get(typeof(UserData).ToString()) as UserData;
            if(userDataDao == null)
            {
                throw new Exception("UserDataDao is not found in Heap!");
            }

            // The predicate matches everything, so the first entry is used whatever it holds.
            var userData = userDataDao.GetFirstMatchedEntry<UserDataEntry>((x) => true);
            if (userData == null)
            {
                throw new Exception("UserData has no records!");
            }

            var scoreDataDao = HeapManager.Get(typeof(UserRankMatchScoreData).ToString()) as UserRankMatchScoreData;
            if(scoreDataDao == null)
            {
                throw new Exception("UserRankMatchScoreData is not found in Heap!");
            }

            // Only a score record whose EventID equals the session's current event is accepted;
            // records of other events are ignored.
            var scoreData = scoreDataDao.GetFirstMatchedEntry<UserRankMatchScoreDataEntry>((x) => x.EventID == RmcSessionAPI.EventID );
            if (scoreData == null)
            {
                throw new Exception("UserRankMatchScoreData has no records!");
            }

            var playerID = (uint)SakashoLoginSetting.PlayerId;
            // Points come from the day index that the session's TermID maps to.
            int dayBasedOnSessionTermID = RmcEventPeriodAPI.GetDayOfTermID(RmcSessionAPI.TermID);
            uint point = RmcPointAPI.GetDayTotalPoint(dayBasedOnSessionTermID);

            this.myRankingUserModel = new RmcRankingUserModelBuilder().BuildForHiddenRanking(playerID, userData, scoreData, point);

            var ui = RmcUIController.Instance;
            ui.UIRankingCtrl.SetupPositionHidden(this.myRankingUserModel, finalPeriodRemainingTime, onCloseRankingUI);

            // One frame passes between setting up the controller and showing it.
            yield return null;

            ui.UIRankingCtrl.ShowPositionHidden(null);
            }
            finally
            {
            TouchGuardManager.Unguard("RmcShowRankingHiddenJobCreator.ShowRankingHidden");
            }
        }
    }
}
