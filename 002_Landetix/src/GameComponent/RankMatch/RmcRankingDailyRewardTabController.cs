/*
 * Fills the daily reward tab of the ranking screen. It finds today's terms, shows when the last
 * one ends, fetches the rewards of every grade change for the player's grade, and adds one
 * RmcRankingDailyRewardCellController per grade change, from 3 down to 0. It then sizes the
 * background paper to the row count and resets the scroll view. Setup adds rows without removing
 * old ones; HideImmediately or ClearAllRewardCellCtrls destroys them.
 */
using UnityEngine;
using System.Collections.Generic;

using Landetix.Library;
using Landetix.Dao.ImmutableDao;
using Landetix.Model.RankMatch;

namespace Landetix.GameComponent.RankMatch {
    public class RmcRankingDailyRewardTabController : RmcResourceUIBase {

        /// <summary>
        /// Paper height pieces in UI units: the top margin, the bottom margin, and the height of
        /// one reward row.
        /// </summary>
        private const float BGPaperTopHeight = 64;
        private const float BGPaperBottomHeight = 68;
        private const float CellHeight = 220;

        [SerializeField] UILabel termEndTimeLabel;
        [SerializeField] UIWidget bgPaperContainer;
        [SerializeField] GameObject dailyRewardCellPrefab;
        [SerializeField] GameObject noDailyRewardLabelGO;
        [SerializeField] UIScrollView scrollView;
        [SerializeField] UIGrid grid;
        [SerializeField] AnimatedAlpha mainAlpha;

        private List<RmcRankingDailyRewardCellController> rewardCellCtrls;

        public void Initialize() {
            InitializeAnchors();
        }

        public void Setup() {
            rewardCellCtrls = new List<RmcRankingDailyRewardCellController>();

            // 今日開催中の全RankMatchTermを取得する
            var todayDayID = RmcEventPeriodAPI.GetDayOfTermID(RmcSessionAPI.TermID);
            var todayTerms = RmcEventPeriodAPI.GetEventPeriodsOfTheDay(todayDayID);
            // Both early returns skip the end-time label, the rows and the paper sizing.
            if (todayTerms.Count == 0) {
                Debug.LogError(string.Format("Found no terms today! day:{0}.", todayDayID));
                return;
            }

            // The end time shown belongs to the last term in today's list, written as two wide
            // digits each for hour and minute; for example, 9:05 becomes full-width 09 and 05.
            var lastTerm = todayTerms[todayTerms.Count - 1];
            var endDateTime = DateUtil.UnixTimeToLocalDateTime(lastTerm.End);
            var hourOfTermEnd = endDateTime.Hour.ToString("00").ConvertNarrowNumberToWideNumber();
            var minuteOfTermEnd = endDateTime.Minute.ToString("00").ConvertNarrowNumberToWideNumber();

            termEndTimeLabel.text = TeldaRel.Localize.Text.Get("wide_timer", hourOfTermEnd, minuteOfTermEnd);

            var myGrade = RmcUserAPI.MyGrade;
            // Rewards are also taken from that last term and looked up for the player's current
            // grade.
            var termID = lastTerm.TermID;
            // <GradeChange, List of PrizeID>の辞書全体を取得
            var gradeRewardsMap = RmcRewardAPI.GetRewardsForAllGradeChange(termID, myGrade);
            
            if (gradeRewardsMap.Count == 0) {
                Debug.LogWarning(string.Format("Found no Reward for TermID:{0}!", termID));
                return;
            }

            // GradeChange3 => GradeChange0
            for (int gradeChange = 3; gradeChange >= 0; gradeChange--) {

                // Grade changes missing from the map are skipped, so the rows run from the largest
                // change down to 0 with gaps left out.
                if (!gradeRewardsMap.ContainsKey(gradeChange)) continue;

                var prizeIDs = gradeRewardsMap[gradeChange];
                var go = NGUITools.AddChild(grid.gameObject, dailyRewardCellPrefab);
                var rewardCellCtrl = go.GetComponent<RmcRankingDailyRewardCellController>();
                rewardCellCtrl.Setup(gradeChange, prizeIDs);
                rewardCellCtrls.Add(rewardCellCtrl);
            }
            grid.Reposition();

            if (rewardCellCtrls.Count == 0) {
                noDailyRewardLabelGO.SetActive(true);
                // With no rows, the paper still gets one row's height so the empty-state label has
                // room: 64 + 220 + 68 = 352.
                SetBGPaperHeight(1);
            }
            else {
                noDailyRewardLabelGO.SetActive(false);
                // For example, three rows give 64 + 220 × 3 + 68 = 792.
                SetBGPaperHeight(rewardCellCtrls.Count);
            }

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
            // Unity defers Destroy to the end of the frame, so these children are still under the
            // grid for the rest of this frame.
            foreach (Transform child in grid.transform) {
                Destroy(child.gameObject);
            }
            // rewardCellCtrls is null until the first Setup.
            if (rewardCellCtrls != null) {
                rewardCellCtrls.Clear();
            }
        }

        private void SetBGPaperHeight(int numOfTerms) {
            bgPaperContainer.height = Mathf.RoundToInt(BGPaperTopHeight + CellHeight * numOfTerms + BGPaperBottomHeight);
        }
    }
}
