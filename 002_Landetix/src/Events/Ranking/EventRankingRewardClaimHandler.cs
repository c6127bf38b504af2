/*
 * Claims the reward for the player's final rank in a closed ranking event, as a coroutine started
 * by Process. A run first validates the event schedule, the ranking master, the reward masters and
 * the claimed flag. It then reads the stored ranking result, refreshing it through a temporary
 * UserEventRankingResultRetriever component when the result is missing or not NORMAL. The rank
 * picks a reward band whose gift set is built into a gift bundle and given, and the stored result
 * is marked claimed. Every exit records a State in CurrentState and calls Finish, which invokes
 * the caller's callback.
 */
using System;
using UnityEngine;
using TeldaRel.Transaction;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.Item;


namespace Landetix.Events.Ranking
{
    public class EventRankingRewardClaimHandler : GameBehaviour
    {
        /// <summary>
        /// Holds the outcome of the last run: Init until the first Process, Processing while a run
        /// is under way, and one of the other values once it finishes.
        /// </summary>
        public enum State
        {
            Init,
            Processing,
            BeforeTerm,
            Expired,
            AlreadyClaimed,
            NoRanking,
            NoReward,
            InvalidUserRank,
            OutOfRange,
            Success,
        }

        private int eventID;
        private Action callback;

        RankingMasterEntry _targetRankingMaster;
        RankingMasterEntry TargetRankingMaster
        {
            get
            {
                // The lookup repeats on each access while it returns null, because only a non-null
                // result stays in the field.
                _targetRankingMaster = _targetRankingMaster ?? TeldaRel.Transaction.Dao.GetInstance<RankingMaster>().FindByEventID(eventID);
                return _targetRankingMaster;
            }
            set
            {
                _targetRankingMaster = value;
            }
        }

        List<EventRankingRewardMasterEntry> _targetEventRakingRewardMasters;
        List<EventRankingRewardMasterEntry> TargetEventRakingRewardMasters
        {
            get
            {
                _targetEventRakingRewardMasters = _targetEventRakingRewardMasters ?? TeldaRel.Transaction.Dao.GetInstance<EventRankingRewardMaster>().FindAllByEventID(eventID);
                return _targetEventRakingRewardMasters;
            }
            set
            {
                _targetEventRakingRewardMasters = value;
            }
        }

        State _currentState;
        public State CurrentState
        {
            get
            {
                return _currentState;
            }
            set
            {
                _currentState = value;
            }
        }

        UserRankingResultDataEntry userRankingResultDataCache;
        IUserRankingRank userRankingRank;

        public void Process(int eventID, Action callback)
        {
            StartCoroutine(ProcessRoutine(eventID, callback));
        }

        IEnumerator ProcessRoutine(int eventID, Action callback)
        {
            this.eventID = eventID;
            this.callback = callback;

            // Clears the caches from any earlier run so that lookups use the new eventID.
            TargetRankingMaster = null;
            TargetEventRakingRewardMasters = null;
            userRankingResultDataCache = null;
            userRankingRank = null;
            CurrentState = State.Processing;

            if (!Validate())
            {
                Finish();
                yield break;
            }

            // Validate has just filled the cache through GetUserRanking(false), so this call
            // reuses that lookup.
            var userRankingResultData = GetUserRanking(true);

            if (null == userRankingResultData || userRankingResultData.Status != UserRankingRankStatusType.NORMAL)
            {
                yield return StartCoroutine(UpdateUserEventRankingResultRoutine(eventID));
                userRankingResultData = GetUserRanking(false);
            }

            // The stored entry wins, and the rank delivered by the retriever callback is only a
            // fallback. The rank stays -1 when neither exists.
            UserRankingRankStatusType? status = null;
            int rank = -1;
            if (null != userRankingResultData)
            {
                status = userRankingResultData.Status;
                rank = userRankingResultData.Rank;
            }
            else if (null != userRankingRank)
            {
                status = userRankingRank.Status;
                rank = userRankingRank.Rank;
            }

            // FORCE_LOSE counts as a valid status, as well as NORMAL.
            if (!status.HasValue ||
                (status != UserRankingRankStatusType.NORMAL &&
                 status != UserRankingRankStatusType.FORCE_LOSE))
            {
                CurrentState = State.InvalidUserRank;
                Finish();
                yield break;
            }

            // Find returns the first band with MinRank <= rank <= MaxRank. With bands 1–10 and
            // 11–100, rank 15 selects the second band and rank 150 selects none.
            var selectedEventRakingRewardMaster = TargetEventRakingRewardMasters.Find(eventRakingRewardMaster => eventRakingRewardMaster.MinRank <= rank && eventRakingRewardMaster.MaxRank >= rank);

            if (null == selectedEventRakingRewardMaster)
            {
                CurrentState = State.OutOfRange;
                // Flags the entry claimed even though nothing is given, so Validate reports
                // AlreadyClaimed if this entry is read again.
                if (null != userRankingResultData)
                {
                    userRankingResultData.IsClaimed = true;
                }
                Finish();
                yield break;
            }

            var eventRakingRewardSetMasters = TeldaRel.Transaction.Dao.GetInstance<EventRankingRewardSetMaster>().FindAllBySetID(selectedEventRakingRewardMaster.RewardSetID);

            if (0 == eventRakingRewardSetMasters.Count)
            {
                CurrentState = State.OutOfRange;
                if (null != userRankingResultData)
                {
                    userRankingResultData.IsClaimed = true;
                }
                Finish();
                yield break;
            }

            // Reached when the rank came only from the retriever. With no stored entry to flag as
            // claimed, no reward is given.
            if (null == userRankingResultData)
            {
                CurrentState = State.InvalidUserRank;
                Finish();
                yield break;
            }

            // Every row of the reward set contributes one gift ID, and all of them are built into
            // one bundle and given together.
            List<uint> giftIDs = new List<uint>();
            eventRakingRewardSetMasters.ForEach(eventRakingRewardSetMaster => giftIDs.Add(eventRakingRewardSetMaster.GiftID));

            GiftBundleListModel giftBundleListModel = new GiftBundleListModelBuilder().BuildByGiftIDs(giftIDs);
            giftBundleListModel.Give();

            CurrentState = State.Success;
            userRankingResultData.IsClaimed = true;
            Finish();
            yield break;
        }

        /// <summary>
        /// Checks run in order, and the first one that fails sets the state. The ranking master
        /// check must come before GetUserRanking, which reads TargetRankingMaster.Key. A missing
        /// user entry passes, leaving the refresh to find the rank.
        /// </summary>
        bool Validate()
        {
            EventSchedule eventSchedule = new EventScheduleBuilder().BuildByEventID((uint)eventID, false);

            if (!eventSchedule.IsAfterClosed())
            {
                CurrentState = State.BeforeTerm;
                return false;
            }

            if (null == TargetRankingMaster)
            {
                CurrentState = State.NoRanking;
                return false;
            }

            if (0 == TargetEventRakingRewardMasters.Count)
            {
                CurrentState = State.NoReward;
                return false;
            }

            var userRankingResultData = GetUserRanking(false);

            if (null != userRankingResultData && userRankingResultData.IsClaimed)
            {
                CurrentState = State.AlreadyClaimed;
                return false;
            }

            return true;
        }

        /// <summary>
        /// With withCache true, the cached entry is returned when present. Otherwise the entry
        /// keyed by the ranking master's Key is read and stored as the new cache, even when it is
        /// null.
        /// </summary>
        UserRankingResultDataEntry GetUserRanking(bool withCache)
        {
            if (withCache && userRankingResultDataCache != null)
            {
                return userRankingResultDataCache;
            }
            userRankingResultDataCache = TeldaRel.Transaction.Dao.GetInstance<UserRankingResultData>().FindByKey(TargetRankingMaster.Key);
            return userRankingResultDataCache;
        }

        IEnumerator UpdateUserEventRankingResultRoutine(int eventID)
        {
            // Reuses an attached retriever or adds one; either way it is destroyed once the wait
            // ends.
            var userEventRankingResultRetriever = gameObject.GetComponent<UserEventRankingResultRetriever>();
            if (userEventRankingResultRetriever == null)
            {
                userEventRankingResultRetriever = gameObject.AddComponent<UserEventRankingResultRetriever>();
            }
            var eventIDs = new List<int>() { eventID };
            userEventRankingResultRetriever.Initialize(eventIDs.Count);
            var waiting = true;
            userEventRankingResultRetriever.Process(eventIDs, true, (rankByEventID, hasNext) =>
            {
                // The callback may fire once per batch. Waiting stops only on the batch with
                // hasNext false, and each batch that holds this event overwrites userRankingRank.
                if (!hasNext)
                {
                    waiting = false;
                }
                if (rankByEventID.ContainsKey(eventID))
                {
                    userRankingRank = rankByEventID[eventID];
                }
            });
            while (waiting)
            {
                yield return null;
            }
            Destroy(userEventRankingResultRetriever);
            yield break;
        }

        void Finish()
        {
            Debug.Log("EventRankingRewardClaimHandler.Finish CurrentState: " + CurrentState);
            if (callback != null)
            {
                // The callback is cleared before it runs, so one run invokes it at most once. A
                // callback that starts Process again keeps its new callback.
                var pending = callback;
                callback = null;
                pending();
            }
        }
    }
}
