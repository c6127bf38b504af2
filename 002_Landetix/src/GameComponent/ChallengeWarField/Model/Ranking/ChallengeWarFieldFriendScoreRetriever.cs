/*
 * Builds a friend ranking for a challenge war field in three steps, run as coroutines on this
 * component. It first fetches one page of friends, then each friend's user data and ranking score
 * data, and finally pairs the two into ChallengeWarFieldFriendModel objects sorted by score,
 * highest first. Each step reports through a callback that clears a waiting flag, which the outer
 * coroutine checks once per frame. The caller's callback gets an empty list when no friends come
 * back, and the built list otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common.Sakasho;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MasterData;
using Landetix.Model.Ranking;
using Landetix.TransactionObject;
using UnityEngine;

namespace Landetix.GameComponent.ChallengeWarField.Model.Ranking
{
    /// <summary>
    /// 挑戦の戦場フレンドランキング情報を取得するクラス
    /// </summary>
    public class ChallengeWarFieldFriendScoreRetriever : GameBehaviour
    {
        /// <summary>
        /// 取得件数
        /// </summary>
        public static readonly int RetrieveCount = 100;
        
        /// <summary>
        /// 取得した情報
        /// </summary>
        /// <value>The challenge war field friend models.</value>
        public List<ChallengeWarFieldFriendModel> ChallengeWarFieldFriendModels { get; private set; }
        
        /// <summary>
        /// 処理実行
        /// </summary>
        /// <param name='sakashoRankingMapper'>
        /// Sakasho ranking mapper.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public void Execute(ISakashoRankingMapper sakashoRankingMapper, Action<List<ChallengeWarFieldFriendModel>> callback)
        {
            // Returns at once; the result arrives only through callback, possibly several frames
            // later.
            this.StartCoroutine(this.ExecuteRoutine(sakashoRankingMapper, callback));
        }

        private IEnumerator ExecuteRoutine(ISakashoRankingMapper sakashoRankingMapper, Action<List<ChallengeWarFieldFriendModel>> callback)
        {
            List<FriendDaoEntry> friends = null;
            bool waiting = true;
            this.StartCoroutine(this.GetFriendsRoutine((List<FriendDaoEntry> resultFriends) =>
            {
                friends = resultFriends;
                waiting = false;
            }));
            // The loop ends only when the friend callback clears the flag.
            while (waiting)
            {
                yield return null;
            }
            
            // Ends early with an empty list, so the player data request is skipped when there are
            // no friends.
            if (friends == null || friends.Count == 0)
            {
                if (callback != null)
                {
                    callback(new List<ChallengeWarFieldFriendModel>());
                }
                yield break;
            }
            
            List<PlayerDaoEntry> players = null;
            // The same flag is reused to wait for the second request.
            waiting = true;
            this.GetFriendPlayerData(friends, (List<PlayerDaoEntry> resultPlayers) =>
            {
                players = resultPlayers;
                waiting = false;
            });
            while (waiting)
            {
                yield return null;
            }
            List<ChallengeWarFieldFriendModel> friendModels = this.BuildFriendModels(sakashoRankingMapper, friends, players);
            
            if (callback != null)
            {
                callback(friendModels);
            }
        }
        
        private IEnumerator GetFriendsRoutine(Action<List<FriendDaoEntry>> callback)
        {
            List<FriendDaoEntry> friends = null;
            // When Sakasho transactions are off, no request is made and callback gets null, which
            // ExecuteRoutine treats as having no friends.
            if (TeldaRel.Transaction.TransactionSetting.UseSakasho)
            {
                bool waiting = true;
                // Asks for page 1 with RetrieveCount (100) entries; later pages are not requested.
                var sakashoGetFriends = new SakashoGetFriends(1, RetrieveCount, 
                    (int count, int previousPage, int currentPage, int nextPage, FriendDao friendDao)=>
                {
                    friends = friendDao.Entries<FriendDaoEntry>();
                    waiting = false;
                });
                TeldaRel.Transaction.TransactionManager.EnqueueAndExec(sakashoGetFriends);
                while (waiting)
                {
                    yield return null;
                }
            }
            callback(friends);
        }
        
        private void GetFriendPlayerData(List<FriendDaoEntry> friends, Action<List<PlayerDaoEntry>> callback)
        {
            var userIDs = new List<int>();
            
            friends.ForEach(friend =>
            {
                // Friend IDs are cast to int because the retriever takes a list of int.
                userIDs.Add((int)friend.ID);
            });
            
            // A temporary PlayerDataRetriever is added to this GameObject and destroyed only after
            // callback has received the players.
            PlayerDataRetriever playerDataRetriever = this.gameObject.AddComponent<PlayerDataRetriever>();
            // Only UserData and UserChallengeWarFieldRankingScoreData are requested; the friend
            // models read the user and ranking score from them.
            playerDataRetriever.Execute(userIDs, new string[]{ "UserData", "UserChallengeWarFieldRankingScoreData" }, (resultPlayers) =>
            {
                callback(resultPlayers);
                GameObject.Destroy(playerDataRetriever);
            });
        }
        
        private List<ChallengeWarFieldFriendModel> BuildFriendModels(ISakashoRankingMapper sakashoRankingMapper, List<FriendDaoEntry> friends, List<PlayerDaoEntry> players)
        {
            var friendModels = new List<ChallengeWarFieldFriendModel>();
            
            if (players == null || players.Count == 0 || friends == null || friends.Count == 0)
            {
                return friendModels;
            }
            
            // Indexes players by ID; when an ID appears twice, the first entry is kept.
            var playerByID = new Dictionary<uint, PlayerDaoEntry>();
            players.ForEach(player => {
                if (!playerByID.ContainsKey(player.ID))
                {
                    playerByID.Add(player.ID, player);
                }
            });
            
            // A Term1 ranking built from the mapper's key and open time turns each stored score
            // entry into a number.
            UserChallengeWarFieldRankingScore ranking = new UserChallengeWarFieldRankingScore(sakashoRankingMapper.RankingKey, RankingModeType.Term1, sakashoRankingMapper.OpenedAt);
            
            friends.ForEach(friend => {
                // A friend with no matching player record is left out, not listed with a zero
                // score.
                if (playerByID.ContainsKey(friend.ID)) 
                {
                    PlayerDaoEntry player = playerByID[friend.ID];
                    // Find with an always-true predicate returns the first score entry, or null
                    // when there is none; null scores as 0.
                    var scoreEntry = player.UserChallengeWarFieldRankingScores.Find(scoreData => true);
                    int score = scoreEntry == null ? 0 : (int)ranking.GetDouble(scoreEntry);
                    var friendModel = new ChallengeWarFieldFriendModel(friend.ID, player, score);
                    friendModels.Add(friendModel);
                }
            });
            
            // The sort is descending: scores 50, 300 and 120 end up in the order 300, 120, 50.
            friendModels.Sort((ChallengeWarFieldFriendModel a, ChallengeWarFieldFriendModel b) => { 
                return b.Score.CompareTo(a.Score); 
            }); 
            
            return friendModels;
        }
    }
}
