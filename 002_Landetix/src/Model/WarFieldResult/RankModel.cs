/*
 * Tracks a player's honor and rank as honor is added, reading rank thresholds from the RankMaster
 * fetched through HeapManager. HonorBuilder finds the rank entry for a given honor and the entry
 * one rank above, then builds the model from them. SetGoalHonor walks honor across rank boundaries
 * through AddHonor, raising RankUp on each crossing. It also builds a goal rate whose whole part
 * counts the ranks crossed. GetHonorFromHonorRate maps such a rate back to an honor value,
 * measured from the rank the model started at.
 */
using System;
using Landetix.Dao.MasterData;
using TeldaRel.Localize;

namespace Landetix.Model.WarFieldResult
{
    public class RankModel
    {
        private int startRank;
        private int currentHonor;
        private RankMasterEntry currentRankMasterEntry;
        private RankMasterEntry nextRankMasterEntry;
        private int maxRank;
        private float goalHonorRate;

        public event Action RankUp = () => { };

        public RankModel(int startHonor, RankMasterEntry currentRankMasterEntry, RankMasterEntry nextRankMasterEntry, int maxRank)
        {
            this.currentHonor = startHonor;
            this.currentRankMasterEntry = currentRankMasterEntry;
            this.nextRankMasterEntry = nextRankMasterEntry;
            this.maxRank = maxRank;
            // Captured once and never moved by later rank-ups, so GetHonorFromHonorRate always
            // offsets from the starting rank.
            this.startRank = this.currentRankMasterEntry.Rank;
        }

        public int StartRank { get { return startRank; } }

        public int CurrentHonor { 
            get { return currentHonor; } 
            private set { currentHonor = value; }
        }

        public int CurrentRank { get { return currentRankMasterEntry.Rank; } }

        public int CurrentHonorMin { get { return currentRankMasterEntry.RequiredHonor; } }

        public int MaxRank { get { return maxRank; } }

        /// <summary>
        /// Max rank means there is no next entry or the next entry is not unlocked.
        /// </summary>
        private bool IsMaxRank { get { return nextRankMasterEntry == null || !nextRankMasterEntry.IsUnlock; } }

        public int NextRankHonor { get {
            if (IsMaxRank)
            {
                // At max rank the current requirement stands in for the next one.
                return currentRankMasterEntry.RequiredHonor;
            }

            return nextRankMasterEntry.RequiredHonor;
        } }

        public float CurrentHonorRate { get {
            if (IsMaxRank)
            {
                return 0f;
            }

            // Fraction of the way through the current rank band, for example min 100, next 200,
            // honor 150 gives 0.5.
            return (float)(CurrentHonor - CurrentHonorMin) / (float)(NextRankHonor - CurrentHonorMin);
        } }

        public float GoalHonorRate { get { return this.goalHonorRate; } }

        public void AddHonor(int addHonor)
        {
            // At max rank no honor is added at all.
            if (IsMaxRank)
            {
                return;
            }

            this.currentHonor += addHonor;

            // At most one rank is crossed per call, even if the added honor passes several
            // thresholds.
            if (CurrentHonor >= NextRankHonor)
            {
                currentRankMasterEntry = nextRankMasterEntry;
                var rankMaster = (RankMaster)TeldaRel.Transaction.HeapManager.Get(typeof(RankMaster).ToString());
                nextRankMasterEntry = rankMaster.FindFromRank(CurrentRank + 1);

                RankUp();
            }
        }

        public void SetGoalHonor(int addHonor, float goalHonorRate)
        {
            if (IsMaxRank)
            {
                this.goalHonorRate = 1f;
                return;
            }

            // Stays inside the current band: the rate becomes the ranks already crossed plus the
            // fraction reached in this band.
            if (CurrentHonor + addHonor < NextRankHonor)
            {
                this.currentHonor += addHonor;
                this.goalHonorRate = goalHonorRate + CurrentHonorRate;
                return;
            }

            // Adds exactly the gap to the next threshold so AddHonor crosses one rank, then
            // recurses with the rest and one more whole rank. Example: bands at 100, 200 and 350,
            // honor 150, add 120, rate 0. The gap is 50, honor becomes 200 with a rank-up, then
            // the call recurses with 70 and rate 1. 270 < 350 gives rate 1 + 70/150 ≈ 1.467.
            // Reaching max rank mid-way sets the rate to 1.
            var nextRankHonor = NextRankHonor - CurrentHonor;
            AddHonor(nextRankHonor);
            SetGoalHonor(addHonor - nextRankHonor, goalHonorRate+1f);
        }

        public int GetHonorFromHonorRate(float honorRate)
        {
            var rankOffset = (int)Math.Floor(honorRate);

            // A positive whole rate such as 2.0 is mapped to the top of the band below rather than
            // the bottom of the next; a rate of 0 is left alone.
            if (rankOffset!=0 && honorRate - rankOffset == 0f)
            {
                rankOffset--;
            }

            var rank = startRank + rankOffset;
            var honorRange = GetHonorRange(rank);
            // Example: start rank 3, rate 1.467: offset 1, rank 4 band 200 to 350, result 200 +
            // (int)(150 × 0.467) = 270. Rate 1.0: offset 0, band 100 to 200, result 200.
            return honorRange.min + (int)((honorRange.max - honorRange.min) * (honorRate - rankOffset));
        }

        private HonorRange GetHonorRange(int rank)
        {
            var rankMaster = (RankMaster)TeldaRel.Transaction.HeapManager.Get(typeof(RankMaster).ToString());
            // Needs master entries for both rank and rank + 1; max is where the next rank begins.
            var rankMasterEntry = rankMaster.FindFromRank(rank);
            var nextRankMasterEntry = rankMaster.FindFromRank(rank + 1);

            return new HonorRange(rankMasterEntry.RequiredHonor, nextRankMasterEntry.RequiredHonor);
        }

        private struct HonorRange
        {
            public int min;
            public int max;

            public HonorRange(int min, int max)
            {
                this.min = min;
                this.max = max;
            }
        }

    }

    public class  HonorBuilder
    {
        public HonorBuilder()
        {
        }

        public RankModel BuildByHonor(int honor)
        {
            var rankMaster = (RankMaster)TeldaRel.Transaction.HeapManager.Get(typeof(RankMaster).ToString());
            var currentRankMasterEntry = rankMaster.FindFromHonor(honor);
            var nextRankMasterEntry = rankMaster.FindFromRank(currentRankMasterEntry.Rank + 1);
            return new RankModel(honor, currentRankMasterEntry, nextRankMasterEntry, rankMaster.MaxRank);
        }
    }
}
