/*
 * Caches two ranking queries for a Challenge War Field for a set time: the top ranks together with
 * the player's surrounding ranks, and the friends' scores. Concurrent requests are merged into one
 * fetch. Initialize must run first because it creates the pending-callback lists. When the cache
 * is fresh, GetTopRanks and GetFriends call back at once; otherwise the callback is queued and
 * only the first miss starts a retrieval. That retrieval stores the results and a timestamp,
 * clears its busy flag, and then hands the same stored results to every queued callback, while
 * retriever components are added to this GameObject on first use and destroyed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.GameComponent.Common.Ranking;
using Landetix.Model.Ranking;

namespace Landetix.GameComponent.ChallengeWarField.Model.Ranking
{
    public class ChallengeWarFieldRankingWithCache : GameBehaviour
    {
        private ISakashoRankingMapper sakashoRankingMapper = null;
        private ChallengeWarFieldFriendScoreRetriever friendScoreRetriever = null;
        private RankingRankRetriever rankingRankRetriever = null;
        
        /// <summary>
        /// Results of the top-ranks request and of the around-self request; the second stays null
        /// when the player already appears in the top result.
        /// </summary>
        private RankingRankRetriever.SakashoRankResult topRanksResult = null;
        private RankingRankRetriever.SakashoRankResult ranksAroundSelfResult = null;
        private List<ChallengeWarFieldFriendModel> friendModelList = null;
        
        /// <summary>
        /// Callbacks waiting for the fetch in progress; each list is swapped for a new one before
        /// its callbacks run.
        /// </summary>
        private List<System.Action<RankingRankRetriever.SakashoRankResult,
                                   RankingRankRetriever.SakashoRankResult>> topRanksCallbacks = null;
        private List<System.Action<List<ChallengeWarFieldFriendModel>>> friendsCallbacks = null;
        
        /// <summary>
        /// Busy flags that keep a second fetch from starting while one is pending; each is set when
        /// a fetch starts and cleared in that fetch's completion handler.
        /// </summary>
        private bool retrievingTopRanks = false;
        private bool retrievingFriends = false;

        private long lastTopRanksTime = 0L;
        private long lastFriendsTime = 0L;
        /// <summary>
        /// Expiration in thousandths of a second, as set by Initialize (30 s becomes 30000), added
        /// to the stamp of the last fetch.
        /// </summary>
        private long cacheExpiration = 0L;

        /// <summary>
        /// Returns [top, aroundSelf] while the last fetch is fresh, else null; e.g. with
        /// lastTopRanksTime 500000 and cacheExpiration 30000 it is fresh while UnixTime() is below
        /// 530000. The second element may be null.
        /// </summary>
        private List<RankingRankRetriever.SakashoRankResult> TopRanksResultCache
        {
            get
            {
                if ((topRanksResult != null) && (DateUtil.UnixTime() < lastTopRanksTime + cacheExpiration))
                {
                    return new List<RankingRankRetriever.SakashoRankResult>() { topRanksResult, ranksAroundSelfResult };
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Same freshness rule as TopRanksResultCache; an empty friend list still counts as cached,
        /// only null does not.
        /// </summary>
        private List<ChallengeWarFieldFriendModel> FriendsResultCache
        {
            get
            {
                if ((friendModelList != null) && (DateUtil.UnixTime() < lastFriendsTime + cacheExpiration))
                {
                    return friendModelList;
                }
                else
                {
                    return null;
                }
            }
        }
        
        public void Initialize(ISakashoRankingMapper sakashoRankingMapper,
                               int cacheExpirationInSec)
        {
            this.sakashoRankingMapper = sakashoRankingMapper;
            // With 0 the freshness check fails as soon as the clock reaches the fetch stamp, so
            // requests refetch.
            this.cacheExpiration = cacheExpirationInSec * 1000L;
            this.topRanksCallbacks = new List<System.Action<RankingRankRetriever.SakashoRankResult,
                                                          RankingRankRetriever.SakashoRankResult>>();
            this.friendsCallbacks = new List<System.Action<List<ChallengeWarFieldFriendModel>>>();
            this.retrievingTopRanks = false;
            this.retrievingFriends = false;
        }

        public void GetTopRanks(System.Action<RankingRankRetriever.SakashoRankResult,
                                               RankingRankRetriever.SakashoRankResult> callback)
        {
            var resultCache = TopRanksResultCache;
            if (resultCache != null)
            {
                // On a cache hit the callback runs synchronously, before GetTopRanks returns.
                callback(resultCache[0], resultCache[1]);
            }
            else
            {
                topRanksCallbacks.Add(callback);
                // Later misses only join the queue; they are answered by the fetch already
                // running.
                if (!retrievingTopRanks)
                {
                    RetrieveTopRanksAndRanksAroundSelf(() => {
                        // Swapping out the list before invoking means a callback that requests
                        // again adds to the new list, not the one being iterated; by now the busy
                        // flag is cleared and the cache is fresh, so such a request is answered at
                        // once.
                        var targetCallbacks = topRanksCallbacks;
                        topRanksCallbacks = new List<System.Action<RankingRankRetriever.SakashoRankResult,
                                                                    RankingRankRetriever.SakashoRankResult>>();
                        targetCallbacks.ForEach(topRanksCallback => {
                            topRanksCallback(topRanksResult, ranksAroundSelfResult);
                        });
                    });
                }
            }
        }

        public void GetFriends(System.Action<List<ChallengeWarFieldFriendModel>> callback)
        {
            var resultCache = FriendsResultCache;
            if (resultCache != null)
            {
                callback(resultCache);
            }
            else
            {
                friendsCallbacks.Add(callback);
                if (!retrievingFriends)
                {
                    RetrieveFriend(() => {
                        var targetCallbacks = friendsCallbacks;
                        friendsCallbacks = new List<System.Action<List<ChallengeWarFieldFriendModel>>>();
                        targetCallbacks.ForEach(friendsCallback => {
                            // Every queued caller receives the same list instance that the cache
                            // holds.
                            friendsCallback(friendModelList);
                        });
                    });
                }
            }
        }
        /// <summary>
        /// Fetches the top-ranks page and looks for the current player in it by PlayerID; only when
        /// the player is absent is a second around-self request made. Results, timestamp and busy
        /// flag are written only on completion, and the flag is cleared before callback so the
        /// queued callers see a fresh cache.
        /// </summary>
        private void RetrieveTopRanksAndRanksAroundSelf(System.Action callback)
        {
            retrievingTopRanks = true;
            if (rankingRankRetriever == null)
            {
                // Added on first use and reused by later fetches; OnDestroy removes it.
                rankingRankRetriever = gameObject.AddComponent<RankingRankRetriever>();
            }
            // Cast to uint so it can be compared with RankingRank.PlayerID in the search below.
            uint playerID = (uint)SakashoLoginSetting.PlayerId;
            rankingRankRetriever.GetTopRanks(
                sakashoRankingMapper,
                (topRanksResult) => {
                    var selfData = topRanksResult.RankingPlayers.Find(rankingPlayer => rankingPlayer.RankingRank.PlayerID == playerID);
                    if (selfData == null) {
                        rankingRankRetriever.GetRanksAroundSelfByRankingID(
                            topRanksResult.RankingID,
                            (ranksAroundSelfResult) => {
                                this.topRanksResult = topRanksResult;
                                this.ranksAroundSelfResult = ranksAroundSelfResult;
                                lastTopRanksTime = DateUtil.UnixTime();
                                retrievingTopRanks = false;
                                callback();
                            },
                            0,
                            0);
                    } else {
                        this.topRanksResult = topRanksResult;
                        this.ranksAroundSelfResult = null;
                        lastTopRanksTime = DateUtil.UnixTime();
                        retrievingTopRanks = false;
                        callback();
                    }
                },
                1,
                100);
        }

        /// <summary>
        /// Runs the friend score retrieval and stores its list with a timestamp; like the top-ranks
        /// path, it clears the busy flag before invoking callback.
        /// </summary>
        private void RetrieveFriend(System.Action callback)
        {
            retrievingFriends = true;
            if (friendScoreRetriever == null)
            {
                friendScoreRetriever = gameObject.AddComponent<ChallengeWarFieldFriendScoreRetriever>();
            }
            
            friendScoreRetriever.Execute(
                sakashoRankingMapper,
                resultFriendModels => {
                    friendModelList = resultFriendModels;
                    lastFriendsTime = DateUtil.UnixTime();
                    retrievingFriends = false;
                    callback();
                });
        }

        /// <summary>
        /// Destroys the retriever components this object added to its GameObject.
        /// </summary>
        private void OnDestroy()
        {
            if (rankingRankRetriever != null)
            {
                Destroy(rankingRankRetriever);
                rankingRankRetriever = null;
            }
            
            if (friendScoreRetriever != null)
            {
                Destroy(friendScoreRetriever);
                friendScoreRetriever = null;
            }
        }
    }
}
