/*
 * Fills five opponent spots, numbered 1 to 5, for a rank match by building one serial job whose
 * steps run in order. The steps load league members' unit and facility data, pick weighted rival
 * spots, fill those first from shuffled league members and then from server searches, fill every
 * remaining spot with a normal opponent, fetch display names, save the result and optionally hand
 * it to a caller. All steps share opponentDict, keyed by spot ID, and opponentHistorySet, which
 * stops one player from filling two spots. The nested OpponentSearcher fills one spot, trying the
 * shared candidate cache before a server search whose range widens after each empty result.
 */
using System;
using System.Collections.Generic;
using TeldaRel;
using Landetix.TransactionObject;
using TeldaRel.Transaction;
using Landetix;
using UnityEngine;
using Landetix.Dao.ImmutableDao;
using Random = UnityEngine.Random;

namespace Landetix.Model.RankMatch
{
    public class RmcSearchOpponentsJobCreator
    {
        /// <summary>
        /// Widening factors for retried server searches, indexed by OpponentSearcher.searchCount
        /// after it is incremented, so entry 0 is never used for a retry. Each factor scales the
        /// searcher's base range, not the previous retry's range; for 1000 to 2000 the fourth retry
        /// uses 0 (raised to 1) to 2,000,000.
        /// </summary>
        private readonly List<float> lowerLimitFactors = new List<float> {1.0f, 0.9f, 0.75f, 0.5f, 0f};

        /// <summary>
        /// Paired with lowerLimitFactors by index; both lists need the same length, since the retry
        /// limit is read from lowerLimitFactors.Count alone.
        /// </summary>
        private readonly List<float> upperLimitFactors = new List<float> {1.0f, 1.1f, 1.25f, 1.5f, 1000f};

        /// <summary>
        /// Chosen opponent per spot ID 1 to 5. Add throws on a repeated spot, so each spot must be
        /// filled exactly once, which SearchRivals and SearchNormalOpponents keep by removing or
        /// skipping filled spots.
        /// </summary>
        private Dictionary<uint, RmcOpponentModel> opponentDict;

        /// <summary>
        /// League members with valid data, filled by GetLeagueMemberPlayerDataCallback and shuffled
        /// in place before the rival search.
        /// </summary>
        private List<RmcOpponentModel> validLeagueMembers;

        /// <summary>
        /// Spare search results kept under a fixed HeapManager key, so later creators reuse the
        /// same holder and its candidates.
        /// </summary>
        private RmcOpponentCandidatesHolder candidatesHolder;

        private RmcOpponentModelBuilder opponentModelBuilder;

        /// <summary>
        /// Strength range per spot ID for the grade; indexed directly for spots 1 to 5, so a
        /// missing spot key throws KeyNotFoundException.
        /// </summary>
        private Dictionary<uint, RmcRateRange> rateRangeDict;

        /// <summary>
        /// Rival selection weight per spot ID, looked up for each of spots 1 to 5 in
        /// SelectRivalSpotIDs.
        /// </summary>
        private Dictionary<uint, uint> rivalSpotWeightDict;

        /// <summary>
        /// Players already picked or returned by RmcMatchAPI; every search step skips them and adds
        /// each new pick.
        /// </summary>
        private HashSet<uint> opponentHistorySet;

        public RmcSearchOpponentsJobCreator(uint gradeID, uint position)
        {
            opponentDict          = new Dictionary<uint, RmcOpponentModel>();
            validLeagueMembers    = new List<RmcOpponentModel>();
            opponentModelBuilder  = new RmcOpponentModelBuilder();
            rateRangeDict         = RmcMatchAPI.GetRateRangeDict(gradeID);
            rivalSpotWeightDict   = RmcMatchAPI.GetRivalSpotWeightDict(position);
            opponentHistorySet    = RmcMatchAPI.GetOpponentHistorySet();
            candidatesHolder      = HeapManager.Get("RmcOpponentCandidatesHolder") as RmcOpponentCandidatesHolder;

            // First use creates and registers the holder; afterwards the stored one is reused.
            if (candidatesHolder == null)
            {
                candidatesHolder = new RmcOpponentCandidatesHolder();
                HeapManager.Add("RmcOpponentCandidatesHolder", candidatesHolder);
            }
        }

        /// <summary>
        /// Calling the iterator methods here only creates enumerators; their bodies run when the
        /// serial job steps through them. The order matters: names are fetched only once
        /// GetOpponentNames sees all five spots filled, and saving follows the names. A null
        /// callback simply drops the last step.
        /// </summary>
        public IJob Create(Action<Dictionary<uint, RmcOpponentModel>> getOppponentDictCallback)
        {
            var serialJob = new SerializeJob("RmcSearchOpponents");

            serialJob.AddJob(new Job(GetLeagueMemberPlayerData(), "RmcGetLeagueMemberPlayerData"));

            serialJob.AddJob(new Job(SearchRivals(),              "RmcSearchRivals"));

            serialJob.AddJob(new Job(SearchNormalOpponents(),     "RmcSearchNormalOpponents"));

            serialJob.AddJob(new Job(GetOpponentNames(),          "RmcGetOpponentNames"));

            serialJob.AddJob(new Job(SaveOpponents(),             "RmcSaveOpponents"));

            if (getOppponentDictCallback != null)
            {
                serialJob.AddJob(new Job(ReturnOpponentDict(getOppponentDictCallback), "RmcReturnOpponentDict"));
            }

            return serialJob;
        }

        private System.Collections.IEnumerator GetLeagueMemberPlayerData()
        {
            // searchLeagueMember
            int dayBasedOnSessionTermID          = RmcEventPeriodAPI.GetDayOfTermID(RmcSessionAPI.TermID);

            // we always search from league members.
            List<int> originalLeagueMemberIDs = RmcLeagueAPI.GetLeagueMembers(dayBasedOnSessionTermID);

            // Copies the list so removing RmcParams.SakashoPlayerID leaves the list from
            // RmcLeagueAPI untouched; Remove drops only the first occurrence.
            List<int> clonedLeagueMemberIDs      = new List<int>(originalLeagueMemberIDs);
            clonedLeagueMemberIDs.Remove(RmcParams.SakashoPlayerID);

            // With no members left, no request is sent and validLeagueMembers stays empty, so
            // every rival spot goes to the server search.
            if (clonedLeagueMemberIDs.Count == 0)
            {
                yield break;
            }

            string[] names = new[] { "UserMainUnitData", "UserFacilityData" };

            ITransactionRequest transactionRequest = TransactionManager.EnqueueAndExec(
                new SakashoGetAnyPlayerData(
                    clonedLeagueMemberIDs.ToArray(),
                    names,
                    GetLeagueMemberPlayerDataCallback));

            // Yields until the transaction completes; GetLeagueMemberPlayerDataCallback fills
            // validLeagueMembers before the next job reads it.
            while (!transactionRequest.IsDone)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Builds a model for each valid entry; the last argument is true here, as these members
        /// are only used for rival spots.
        /// </summary>
        private void GetLeagueMemberPlayerDataCallback(System.Collections.IList resultList)
        {
            var idSearchedOpponentDataDao = new RmcIDSearchedOpponentData(resultList);

            foreach (var entry in idSearchedOpponentDataDao.Entries<RmcIDSearchedOpponentDataEntry>())
            {
                if (entry.IsValid)
                {
                    var idSearchedOpponentModel = opponentModelBuilder.BuildForOpponentSearchJob(
                        entry.ID,
                        entry.SearchedMainUnitData,
                        entry.SearchedFacilityDataList,
                        true);

                    validLeagueMembers.Add(idSearchedOpponentModel);
                }
            }
        }

        private System.Collections.IEnumerator SearchRivals()
        {
            List<uint> rivalSpotIDs = SelectRivalSpotIDs();
            // No rival spots means this step ends at once and all five spots go to
            // SearchNormalOpponents.
            if (rivalSpotIDs.Count == 0)
            {
                yield break;
            }

            // this is very important for high performance. we dont need the sorting.
            // the sorting is same effect when first and last element.
            ShuffleValidLeagueMembers();

            Queue<OpponentSearcher> opponentSearcherQueue = new Queue<OpponentSearcher>();

            // first, 3 times search from the real rivals in the league
            int count = 0;
            // Each pass widens every unfilled rival range: count 0 uses the base range, 1
            // multiplies by 0.8 and 1.2, 2 by 0.64 and 1.44, so 1000 to 2000 becomes 640 to 2880
            // on the last pass.
            while (count < 3)
            {
                // This is the trick since we cannot modify the content of the container while iterating over it.
                List<uint> rivalSpotIDsForLeagueMemberSearch = new List<uint>(rivalSpotIDs);

                foreach (uint spotID in rivalSpotIDsForLeagueMemberSearch)
                {
                    RmcRateRange baseStrengthRange = rateRangeDict[spotID];
                    // The casts truncate, e.g. 1001 × 0.8 = 800.8 becomes 800.
                    uint lowerLimit = (uint)(baseStrengthRange.LowerLimit * Mathf.Pow(0.8f, count));
                    uint upperLimit = (uint)(baseStrengthRange.UpperLimit * Mathf.Pow(1.2f, count));
                    RmcRateRange adjustedStrengthRange = new RmcRateRange(lowerLimit, upperLimit);

                    RmcOpponentModel leagueMemberRivalModel = SearchLeagueMemberRival(adjustedStrengthRange);
                    if (leagueMemberRivalModel != null)
                    {
                        opponentDict.Add(spotID, leagueMemberRivalModel);
                        opponentHistorySet.Add(leagueMemberRivalModel.PlayerID);
                        // Removing from rivalSpotIDs, not the copy being iterated, keeps later
                        // passes and the server search from refilling this spot.
                        rivalSpotIDs.Remove(spotID);
                    }
                }
                ++count;
            }

            // after that, ignore league and search somewhere. like random member
            foreach (uint spotID in rivalSpotIDs)
            {
                RmcRateRange strengthRange       = rateRangeDict[spotID];
                // Rival spots still unfilled after three passes get a server-backed searcher with
                // their base range and the rival flag set.
                OpponentSearcher opponentSearcher   = new OpponentSearcher(this, strengthRange, spotID, true);
                opponentSearcherQueue.Enqueue(opponentSearcher);
            }

            // Searchers run one at a time: the next starts only after the current one finishes, so
            // each sees the history and candidate cache left by the previous one.
            while (opponentSearcherQueue.Count > 0)
            {
                OpponentSearcher opponentSearcher = opponentSearcherQueue.Dequeue();

                opponentSearcher.Execute();

                while (!opponentSearcher.IsProcessFinished)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Returns the first member in the shuffled list who is not yet in the history and whose
        /// strength lies inside the inclusive range, or null; thanks to the shuffle, which matching
        /// member wins is random.
        /// </summary>
        private RmcOpponentModel SearchLeagueMemberRival(RmcRateRange strengthRange)
        {
            foreach (RmcOpponentModel leagueMember in validLeagueMembers)
            {
                if (opponentHistorySet.Contains(leagueMember.PlayerID))
                {
                    continue;
                }

                uint leagueMemberStrength = leagueMember.MainUnitStrength;
                if (leagueMemberStrength < strengthRange.LowerLimit || leagueMemberStrength > strengthRange.UpperLimit)
                {
                    continue;
                }

                return leagueMember;
            }

            return null;
        }

        /// <summary>
        /// Draws up to rivalNum distinct spots without replacement, each draw weighted by
        /// rivalSpotWeightDict over the spots not yet taken.
        /// </summary>
        private List<uint> SelectRivalSpotIDs()
        {
            int rivalNum = RmcEventPeriodAPI.FeverState == RmcFeverState.Fever ? RmcParams.RivalNumInFeverTime : RmcParams.RivalNum;
            // Clamped because only spots 1 to 5 exist.
            rivalNum = Mathf.Clamp(rivalNum, 0, 5);
            List<uint> rivalSpotIDs = new List<uint>();
            for (int count = 0; count < rivalNum; ++count)
            {
                Dictionary<uint,uint> indexWeightDict = new Dictionary<uint, uint>();
                uint totalWeight = 0;
                // Stores running totals: weights 10, 0, 30, 20, 40 for spots 1 to 5 give 10, 10,
                // 40, 60, 100, so a zero-weight spot adds no width and is never drawn.
                for (uint spotID = 1; spotID <= 5; ++spotID)
                {
                    if (rivalSpotIDs.Contains(spotID))
                    {
                        continue;
                    }
                    totalWeight += rivalSpotWeightDict[spotID];
                    indexWeightDict.Add(spotID, totalWeight);
                }

                // When all remaining spots weigh zero the loop stops early and fewer rivals are
                // returned.
                if (totalWeight == 0)
                {
                    break;
                }

                // Against the totals above, a value of 25 selects spot 3, the first spot whose
                // running total exceeds it.
                uint spotWeight = (uint)Random.Range(0, totalWeight);
                for (uint spotID = 1; spotID <= 5; ++spotID)
                {
                    if (!indexWeightDict.ContainsKey(spotID))
                    {
                        continue;
                    }

                    if (spotWeight < indexWeightDict[spotID])
                    {
                        rivalSpotIDs.Add(spotID);
                        break;
                    }
                }
            }
            return rivalSpotIDs;
        }

        /// <summary>
        /// Swaps each position with a random one at or after it (the int overload of Random.Range
        /// excludes the upper bound), giving a uniform shuffle in one pass.
        /// </summary>
        private void ShuffleValidLeagueMembers()
        {
            for (int currentPos = 0; currentPos < validLeagueMembers.Count; ++currentPos)
            {
                RmcOpponentModel opponentAtCurrentPos = validLeagueMembers[currentPos];
                int targetPos = Random.Range(currentPos, validLeagueMembers.Count);
                validLeagueMembers[currentPos] = validLeagueMembers[targetPos];
                validLeagueMembers[targetPos]  = opponentAtCurrentPos;
            }
        }

        /// <summary>
        /// Queues one non-rival searcher for every spot from 1 to 5 that the rival step left empty,
        /// then runs them one after another as SearchRivals does.
        /// </summary>
        private System.Collections.IEnumerator SearchNormalOpponents()
        {
            Queue<OpponentSearcher> opponentSearcherQueue = new Queue<OpponentSearcher>();

            // we want to common process about sakasho callback. so we use opponentSearcher
            for (uint spotID = 1; spotID <= 5; ++spotID)
            {
                if (!opponentDict.ContainsKey(spotID))
                {
                    RmcRateRange strengthRange       = rateRangeDict[spotID];
                    OpponentSearcher opponentSearcher   = new OpponentSearcher(this, strengthRange, spotID, false);
                    opponentSearcherQueue.Enqueue(opponentSearcher);
                }
            }

            while (opponentSearcherQueue.Count > 0)
            {
                OpponentSearcher opponentSearcher = opponentSearcherQueue.Dequeue();

                opponentSearcher.Execute();

                while (!opponentSearcher.IsProcessFinished)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Throws unless exactly spot IDs 1 to 5 are filled, then requests "UserData" for every
        /// chosen player and waits for GetOpponentNamesCallback.
        /// </summary>
        private System.Collections.IEnumerator GetOpponentNames()
        {
            if (opponentDict.Count != 5)
            {
                throw new Exception(string.Format("Searching invalid number of the opponents! Num:{0}", opponentDict.Count));
            }

            List<uint> searchedSpotIDs = new List<uint>();
            foreach (uint searchedSpotID in opponentDict.Keys)
            {
                searchedSpotIDs.Add(searchedSpotID);
            }
            // Sorting lets position i be compared with spot i + 1; with five distinct keys, any
            // gap or out-of-range key shows up as a mismatch.
            searchedSpotIDs.Sort();

            for (int i = 0; i < 5; ++i)
            {
                if ((int)searchedSpotIDs[i] != i+1)
                {
                    throw new Exception(string.Format("Searching invalid spotID:{0}!", searchedSpotIDs[i]) );
                }
            }

            List<int> opponentPlayerIDs = new List<int>();
            foreach (RmcOpponentModel opponentModel in opponentDict.Values)
            {
                opponentPlayerIDs.Add((int)opponentModel.PlayerID);
            }

            if (opponentPlayerIDs.Count == 0)
            {
                throw new Exception("RankMatch opponentDict does not contain any opponents!");
            }

            string[] names = new[] { "UserData" };

            ITransactionRequest transactionRequest = TransactionManager.EnqueueAndExec(
                new SakashoGetAnyPlayerData(
                    opponentPlayerIDs.ToArray(),
                    names,
                    GetOpponentNamesCallback));

            while (!transactionRequest.IsDone)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Looks each chosen player up by the string form of PlayerID and copies the name onto the
        /// model in opponentDict, which later steps save and return.
        /// </summary>
        private void GetOpponentNamesCallback(System.Collections.IList list)
        {
            var idSearchedPlayerDao = new IDSearchedPlayerDao(list);
            foreach (RmcOpponentModel model in opponentDict.Values)
            {
                var entry = idSearchedPlayerDao.GetEntry(model.PlayerID.ToString()) as IDSearchedPlayerDaoEntry;
                model.Name = entry.SearchedPlayerInfo.Name;
            }
        }

        private System.Collections.IEnumerator SaveOpponents()
        {
            // Runs after GetOpponentNames, so the saved models carry names.
            RmcMatchAPI.SaveOpponents(opponentDict);
            yield break;
        }

        private System.Collections.IEnumerator ReturnOpponentDict(Action<Dictionary<uint, RmcOpponentModel>> getOpponentDictCallback)
        {
            // Passes the live dictionary, not a copy, to the caller.
            getOpponentDictCallback(opponentDict);
            yield break;
        }

        /// <summary>
        /// Fills one spot: Execute tries the candidate cache, and on a miss sends a server search
        /// whose callback either fills the spot or retries StartSearch with a wider range.
        /// IsProcessFinished turns true only when the spot is filled.
        /// </summary>
        private class OpponentSearcher
        {
            /// <summary>
            /// Page and Ipp are passed unchanged to every server search, so each try reads only the
            /// first page of results.
            /// </summary>
            private const int Page = 1;
            private const int Ipp = 30;

            private RmcSearchOpponentsJobCreator parent;
            private RmcRateRange strengthRange;
            private uint spotID;
            private bool searchRival;

            /// <summary>
            /// Counts server searches that returned no usable entry; it selects the widening
            /// factors and ends the search with an exception at lowerLimitFactors.Count.
            /// </summary>
            private int searchCount;

            public OpponentSearcher(RmcSearchOpponentsJobCreator parent, RmcRateRange strengthRange, uint spotID, bool searchRival)
            {
                this.parent        = parent;
                this.strengthRange = strengthRange;
                this.spotID        = spotID;
                this.searchRival   = searchRival;
            }

            public bool IsProcessFinished { get; private set; }

            public void Execute()
            {
                StartSearch(strengthRange);
            }

            /// <summary>
            /// Takes the range as a parameter so retries can pass a widened one while the
            /// strengthRange field keeps the base range.
            /// </summary>
            private void StartSearch(RmcRateRange strengthRange)
            {
                RmcOpponentModel opponentModel = SearchFromCandidates(strengthRange);
                if (opponentModel != null)
                {
                    parent.opponentDict.Add(spotID, opponentModel);
                    parent.opponentHistorySet.Add(opponentModel.PlayerID);
                    IsProcessFinished = true;
                    return;
                }

                CallSakashoSearch(strengthRange, Page, Ipp, SearchForRmcOpponentCallback);
            }

            /// <summary>
            /// Treats CandidateList as ascending by MainUnitStrength. After the holder's
            /// SortAndTrimList, two binary searches bound the indexes inside the range, and the
            /// walk starts at their midpoint and spreads outward, so a candidate near the middle of
            /// the range is preferred.
            /// </summary>
            private RmcOpponentModel SearchFromCandidates(RmcRateRange strengthRange)
            {
                parent.candidatesHolder.SortAndTrimList();

                int upperLimitIndex = GetUpperLimitIndex(parent.candidatesHolder.CandidateList, strengthRange.UpperLimit);
                int lowerLimitIndex = GetLowerLimitIndex(parent.candidatesHolder.CandidateList, strengthRange.LowerLimit);

                // A -1 from either search, or crossed bounds, means no cached candidate falls in
                // the range.
                if (upperLimitIndex == -1 || lowerLimitIndex == -1 || lowerLimitIndex > upperLimitIndex)
                {
                    return null;
                }

                // 32: _  _  _  ◎   _  _  _      (length = 7)
                // 16: _  _  _  _   ◎  _  _  _   (length = 8)
                int centerIndex   = (lowerLimitIndex + upperLimitIndex)/2;
                int length        = upperLimitIndex - lowerLimitIndex + 1;

                List<RmcOpponentModel> referencedCandidateList = new List<RmcOpponentModel>();

                RmcOpponentModel chosenOpponent = null;

                for (int count = 0; count < length; ++count)
                {
                    // The offset grows by count with alternating sign, so for bounds 3 and 9
                    // (center 6, length 7) the visited indexes are 6, 7, 5, 8, 4, 9, 3, covering
                    // each index once.
                    int direction = (count % 2 == 0) ? -1 : 1;
                    centerIndex += (direction * count);
                    RmcOpponentModel opponent = parent.candidatesHolder[centerIndex];

                    // Players already used are collected so the removal below drops them from the
                    // cache.
                    if (parent.opponentHistorySet.Contains(opponent.PlayerID))
                    {
                        referencedCandidateList.Add(opponent);
                        continue;
                    }

                    uint targetStrength = opponent.MainUnitStrength;
                    // Out-of-range candidates are logged and skipped but stay in the cache.
                    if ( targetStrength < strengthRange.LowerLimit || targetStrength > strengthRange.UpperLimit)
                    {
                        Debug.LogError("The Chosen Candidate's strength is not in the desired range! Check the search logic.");
                        continue;
                    }

                    chosenOpponent = opponent;
                    referencedCandidateList.Add(opponent);
                    break;
                }

                // we dont try search 2 times when candidate cache is updated. when once chosen, 
                // we have to remove if was chosen or the history contains it.
                foreach (RmcOpponentModel removeRefarencedCandidate in referencedCandidateList)
                {
                    parent.candidatesHolder.Remove(removeRefarencedCandidate);
                }

                if (chosenOpponent != null)
                {
                    // Cached candidates were built as non-rival, so the flag is set to this
                    // searcher's role.
                    chosenOpponent.IsRival = searchRival;
                    return chosenOpponent;
                }


                return null;
            }

            /// <summary>
            /// Returns the sign of the strength difference. The uint subtraction wraps and the int
            /// cast restores the sign in an unchecked context: 900 - 1000 wraps to 4294967196,
            /// which casts to -100.
            /// </summary>
            private int CandidateSearchComparer(RmcOpponentModel opponentModel, uint targetStrength)
            {
                return (int)(opponentModel.MainUnitStrength - targetStrength);
            }

            /// <summary>
            /// Binary search for the strongest candidate not above targetStrength (an exact match
            /// returns at once), or -1 if all are stronger. For strengths 100, 200, 300, 400 and
            /// target 250: mid 1 moves min to 2, mid 2 moves max to 1, so min - 1 = 1 (strength
            /// 200) is returned; target 50 returns -1.
            /// </summary>
            private int GetUpperLimitIndex(IList<RmcOpponentModel> candidates, uint targetStrength)
            {
                if (candidates.Count == 0)
                {
                    return -1;
                }

                int min = 0;
                int max = candidates.Count - 1;
                int mid = 0;
                int result = -1;

                while (min < max)
                {
                    mid = (min + max) >> 1;
                    result = CandidateSearchComparer(candidates[mid], targetStrength);

                    if (result > 0)
                    {
                        max = mid-1;
                    }
                    else if (result < 0)
                    {
                        min = mid+1;
                    }
                    else
                    {
                        return mid;
                    }
                }

                // The loop can end with min equal to max, leaving one unchecked element; if it is
                // too strong, the index before it is used instead.
                if (min == max)
                {
                    result = CandidateSearchComparer(candidates[min], targetStrength);

                    if (result <= 0)
                    {
                        return min;
                    }

                    int previous = (min-1);
                    if (previous < 0)
                    {
                        return -1;
                    }

                    return previous;
                }

                return min-1;
            }

            /// <summary>
            /// Mirror of GetUpperLimitIndex: finds the weakest candidate not below targetStrength,
            /// or -1 if all are weaker. With strengths 100, 200, 300, 400 and target 250 it ends
            /// with max 1 and returns 2 (strength 300); target 450 returns -1.
            /// </summary>
            private int GetLowerLimitIndex(IList<RmcOpponentModel> candidates, uint targetStrength)
            {
                if (candidates.Count == 0)
                {
                    return -1;
                }

                int min = 0;
                int max = candidates.Count - 1;
                int mid = 0;
                int result = -1;

                while (min < max)
                {
                    mid = (min + max) >> 1;
                    result = CandidateSearchComparer(candidates[mid], targetStrength);

                    if (result > 0)
                    {
                        max = mid-1;
                    }
                    else if (result < 0)
                    {
                        min = mid+1;
                    }
                    else
                    {
                        return mid;
                    }
                }

                if (min == max)
                {
                    result = CandidateSearchComparer(candidates[min], targetStrength);

                    if (result >= 0)
                    {
                        return min;
                    }

                    int next = (min+1);
                    if (next >= candidates.Count)
                    {
                        return -1;
                    }

                    return next;
                }

                return max+1;
            }

            /// <summary>
            /// Asks the server for players whose "main_unit_strength" lies between the range's
            /// limits, with the same two data sets as the league request, strongest first, and
            /// hands the results to callback.
            /// </summary>
            private void CallSakashoSearch(RmcRateRange strengthRange, int page, int ipp, SakashoSearchForRmcOpponentCallback callback)
            {
                var criteria = SakashoPlayerCriteria.NewCriteriaFromTo("main_unit_strength", (int)strengthRange.LowerLimit, (int)strengthRange.UpperLimit);
                string[] names = new[] { "UserMainUnitData", "UserFacilityData" };
                SakashoPlayerData.SearchOrder order = SakashoPlayerData.SearchOrder.MAINUNIT_STRENGTH_DESC;
                TransactionManager.EnqueueAndExec(new SakashoSearchForRmcOpponent(criteria, names, order, page, ipp, callback));
            }

            /// <summary>
            /// Walks the page in the server's strength-descending order. The first entry not in the
            /// history and with unit data becomes this spot's opponent, so it is the strongest
            /// eligible one. The other eligible entries not already cached are built as non-rival
            /// candidates and added to the shared cache for later searchers.
            /// </summary>
            private void SearchForRmcOpponentCallback(RmcSearchedOpponentData rmcSearchedOpponentDataDao, int previousPage, int currentPage, int nextPage)
            {
                RmcSearchedOpponentDataEntry opponentToBeSearched = null;

                foreach (RmcSearchedOpponentDataEntry entry in rmcSearchedOpponentDataDao.Entries<RmcSearchedOpponentDataEntry>())
                {
                    if (parent.opponentHistorySet.Contains(entry.ID))
                    {
                        continue;
                    }

                    if (entry.SearchedMainUnitData == null)
                    {
                        continue;
                    }

                    if (opponentToBeSearched == null)
                    {
                        opponentToBeSearched = entry;
                    }
                    else if (!parent.candidatesHolder.ContainsPlayerID(entry.ID))
                    {
                        RmcOpponentModel opponentModel = parent.opponentModelBuilder.BuildForOpponentSearchJob(
                            entry.ID,
                            entry.SearchedMainUnitData,
                            entry.SearchedFacilityDataList,
                            false);
                        parent.candidatesHolder.Add(opponentModel);
                    }
                }

                // An empty result counts as a failed try. Tries 1 to 4 retry with factors applied
                // to the base range, e.g. 1000 to 2000 becomes 900 to 2200 after the first
                // failure; the fifth failure throws.
                if (opponentToBeSearched == null)
                {
                    ++searchCount;
                    if (searchCount >= parent.lowerLimitFactors.Count)
                    {
                        throw new Exception(string.Format("Could not find the opponent within {0} times!", parent.lowerLimitFactors.Count));
                    }

                    float lowerLimitFactor = parent.lowerLimitFactors[searchCount];
                    float upperLimitFactor = parent.upperLimitFactors[searchCount];

                    uint lowerLimit = (uint)(strengthRange.LowerLimit * lowerLimitFactor);
                    uint upperLimit = (uint)(strengthRange.UpperLimit * upperLimitFactor);

                    // Keeps the lower limit at least 1 once the factor reaches 0.
                    lowerLimit = (uint)Mathf.Max((int)lowerLimit, 1);

                    RmcRateRange newStrengthRange = new RmcRateRange(lowerLimit, upperLimit);

                    // The retry goes through StartSearch, so the wider range is tried against the
                    // cache before another server search.
                    StartSearch(newStrengthRange);
                    return;
                }

                RmcOpponentModel searchedModel = parent.opponentModelBuilder.BuildForOpponentSearchJob(
                    opponentToBeSearched.ID,
                    opponentToBeSearched.SearchedMainUnitData,
                    opponentToBeSearched.SearchedFacilityDataList,
                    searchRival);

                // Add throws if the spot was already filled; the queues create one searcher per
                // unfilled spot.
                parent.opponentDict.Add(spotID, searchedModel);
                parent.opponentHistorySet.Add(searchedModel.PlayerID);

                IsProcessFinished = true;
            }
        }
    }
}
