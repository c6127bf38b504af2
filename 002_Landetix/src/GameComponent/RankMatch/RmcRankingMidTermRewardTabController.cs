/*
 * Fills a rank-match tab with one cell per gift of each of today's terms except the last. Each
 * cell is marked received, missed or unknown from the player's reward history. Setup adds cells
 * under grid and HideImmediately destroys them again, so each Setup after a hide starts from an
 * empty grid. A second Setup without a clear adds cells beside the old ones.
 */
using UnityEngine;
using System.Collections.Generic;

using Landetix.Library;
using Landetix.Model.Item;
using Landetix.Model.RankMatch;

namespace Landetix.GameComponent.RankMatch {
    /// <summary>
    /// Tab listing the rewards of today's terms before the last one (the last term's rewards are
    /// the daily rewards). Each reward row is marked received, missed or not yet known from the
    /// player's reward history.
    /// </summary>
    public class RmcRankingMidTermRewardTabController : RmcResourceUIBase {

        [SerializeField] GameObject rewardItemCellPrefab;
        [SerializeField] GameObject noMidTermRewardLabelGO;
        [SerializeField] UIScrollView scrollView;
        [SerializeField] UIGrid grid;
        [SerializeField] AnimatedAlpha mainAlpha;

        private List<RmcRankingRewardItemCellController> rewardCellCtrls;

        public void Initialize() {
            InitializeAnchors();
        }

        public void Setup() {
            rewardCellCtrls = new List<RmcRankingRewardItemCellController>();

            // Today is the day that holds the session's current term, and terms lists every term
            // of that day.
            var todayDayID = RmcEventPeriodAPI.GetDayOfTermID(RmcSessionAPI.TermID);
            var terms = RmcEventPeriodAPI.GetEventPeriodsOfTheDay(todayDayID);
            var acquired = RmcRewardAPI.GetAcquiredRewards();
            var failed = RmcRewardAPI.GetFailedRewards();
            var myGrade = RmcUserAPI.MyGrade;

            // With four terms, only terms 0 to 2 get cells. With one term, or none (Count - 1 is
            // then -1), nothing is added and the no-reward label shows.
            for (int i = 0; i < terms.Count - 1; i++) {
                int termID = terms[i].TermID;
                // The acquired list is checked first, so a term found in both lists is shown as
                // Received.
                var state = acquired.Contains(termID) ? RmcRewardAcquisitionState.Received
                    : failed.Contains(termID) ? RmcRewardAcquisitionState.Missed
                    : RmcRewardAcquisitionState.Unknown;
                var giftIDs = RmcRewardAPI.GetRewards(termID, myGrade, 0);
                foreach (AbstractGiftModel gift in new GiftBundleListModelBuilder().BuildByGiftIDs(giftIDs).GetGiftList()) {
                    var go = NGUITools.AddChild(grid.gameObject, rewardItemCellPrefab);
                    var cellCtrl = go.GetComponent<RmcRankingRewardItemCellController>();
                    // Amount is cast to int for the cell.
                    cellCtrl.SetupMidTermReward(gift.ItemModel, (int)gift.Amount, state);
                    rewardCellCtrls.Add(cellCtrl);
                }
            }
            // The grid is repositioned once, after all cells are added, and then the scroll view
            // returns to its start.
            grid.Reposition();
            noMidTermRewardLabelGO.SetActive(rewardCellCtrls.Count == 0);
            scrollView.ResetPosition();
        }

        public void ShowImmediately() {
            mainAlpha.alpha = 1f;
        }

        public void HideImmediately() {
            mainAlpha.alpha = 0f;
            ClearAllRewardCellCtrls();
        }

        public void ClearAllRewardCellCtrls() {
            // Every child of grid is destroyed, including children not tracked in rewardCellCtrls.
            foreach (Transform child in grid.transform) {
                Destroy(child.gameObject);
            }
            // The list is null until Setup has run once, so hiding before any Setup skips the
            // clear.
            if (rewardCellCtrls != null) {
                rewardCellCtrls.Clear();
            }
        }
    }
}
