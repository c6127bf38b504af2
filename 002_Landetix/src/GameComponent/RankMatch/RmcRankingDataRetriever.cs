/*
 * Gathers everything a league ranking list needs in a background job: it finds the league members
 * for the session's day, fetches their user and rank-match score entries, swaps in the local
 * player's own entries, ranks the scores into position entries, and builds one display model per
 * member. Callers start it once with StartRetrieveRankingData and poll HasFinishedRetrieving;
 * PositionInfoList and RankingUserModelByPlayerID are complete only after that flag turns true. As
 * a side effect it stores the local player's position and check time in HeapManager under a fixed
 * key.
 */
using System;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Model.RankMatch;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Objects = System.Collections.Generic;

namespace Landetix.GameComponent.RankMatch
{
    public class RmcRankingDataRetriever
    {
        /// <summary>
        /// Guards against a second start; unlike HasFinishedRetrieving it becomes true as soon as
        /// the job is launched.
        /// </summary>
        private bool hasStartedRetrieving;

        public RmcRankingDataRetriever()
        {
            hasStartedRetrieving = false;
            HasFinishedRetrieving = false;
        }

        public bool HasFinishedRetrieving { get; private set; }

        public Objects.Dictionary<uint, RmcRankingUserModel> RankingUserModelByPlayerID { get; private set; }

        public Objects.List<RmcLeagueAPI.PositionInfo> PositionInfoList { get; private set; }

        public void StartRetrieveRankingData()
        {
            if(hasStartedRetrieving)
            {
                throw new Exception("Do not call StartRetrieveRankingData twice!");
            }

            hasStartedRetrieving = true;
            // The work runs as a job through JobManager, so this method returns before any data is
            // loaded.
            IJob getRankingData = new Job(GetRankingData(), "RmcGetRankingData");
            JobManager.Run(getRankingData);
        }

        private System.Collections.IEnumerator GetRankingData()
        {

            // Both dictionaries are filled in place by the transaction job and are keyed by player
            // ID.
            Objects.Dictionary<int, UserDataEntry> userDataDict = new Objects.Dictionary<int, UserDataEntry>();
            Objects.Dictionary<int, UserRankMatchScoreDataEntry> scoreDataDict = new Objects.Dictionary<int, UserRankMatchScoreDataEntry>();

            // NOTE ダウンロード中にターム切替が発生してしまった場合は、ダウンロード済みの情報を切替後のタームに紐付けてしまう。
            // ランキングは次回起動時に復旧する。
            int dayBasedOnSessionTermID = RmcEventPeriodAPI.GetDayOfTermID(RmcSessionAPI.TermID);
            // Positions are later computed against this final period's TermID, not the session's
            // own term.
            RmcEventPeriodDataEntry finalEventPeriodData = RmcEventPeriodAPI.GetFinalPeriodOfTheDay(dayBasedOnSessionTermID);
            int finalTermID = finalEventPeriodData.TermID;
            Objects.List<int> playerIDs = RmcLeagueAPI.GetLeagueMembers(dayBasedOnSessionTermID);

            IJob getDataJob = new Job(
                RmcTransactionAPI.GetPlayerUserDataAndScoreData(playerIDs.ToArray(), userDataDict, scoreDataDict),
                "GetPlayerUserDataAndScoreInternal");

            JobManager.Run(getDataJob);
            // Waits one frame at a time until the fetch job reports done.
            while(!getDataJob.IsDone)
                yield return null;

            // The local player's own records come from the in-memory DAOs; the score entry chosen
            // is the one for the session's EventID, and a missing entry aborts with an exception.
            UserData myUserDataDao = HeapManager.Get(typeof(UserData).ToString()) as UserData;
            UserDataEntry myUserData = myUserDataDao.GetFirstMatchedEntry<UserDataEntry>(x => true);
            if(myUserData == null)
            {
                throw new Exception("UserData has no records!");
            }
            UserRankMatchScoreData myScoreDataDao = HeapManager.Get(typeof(UserRankMatchScoreData).ToString()) as UserRankMatchScoreData;
            UserRankMatchScoreDataEntry myScoreData = myScoreDataDao.GetFirstMatchedEntry<UserRankMatchScoreDataEntry>(x => (x.EventID == RmcSessionAPI.EventID));
            if (myScoreData == null)
            {
                throw new Exception("UserRankMatchScoreData has no records!");
            }

            int myPlayerID = SakashoLoginSetting.PlayerId;
            if (userDataDict.ContainsKey(myPlayerID))
            {
                // When the local player is among the fetched members, their fetched entries are
                // replaced with clones of the locally held ones; if Clone does not yield a
                // DaoEntry, the fetched entry stays.
                DaoEntry clonedEntry = myUserData.Clone() as DaoEntry;
                if(clonedEntry != null)
                    userDataDict[myPlayerID] = clonedEntry as UserDataEntry;
            }
                
            if (scoreDataDict.ContainsKey(myPlayerID))
            {
                DaoEntry clonedEntry = myScoreData.Clone() as DaoEntry;
                if(clonedEntry != null)
                    scoreDataDict[myPlayerID] = clonedEntry as UserRankMatchScoreDataEntry;
            }

            PositionInfoList = new Objects.List<RmcLeagueAPI.PositionInfo>();
            // Ranks the score entries for finalTermID and the player's grade, filling
            // PositionInfoList.
            RmcLeagueAPI.ConvertToPositionInfoList(finalTermID, RmcUserAPI.MyGrade, scoreDataDict, PositionInfoList);
            RmcLeagueAPI.PositionInfo userPosition =
                PositionInfoList.Find(positionInfo => positionInfo.PlayerID == RmcParams.SakashoPlayerID);

            RankingPositionInfo rankingPositionInfo = new RankingPositionInfo(userPosition.Position, RmcTime.Now);
            // Removed first so the new entry replaces whatever an earlier retrieval stored under
            // the same key.
            HeapManager.Remove("RankMatch.RankingPositionInfoKey");
            HeapManager.Add("RankMatch.RankingPositionInfoKey", rankingPositionInfo);

            Objects.Dictionary<int, RmcLeagueAPI.PositionInfo> positionInfoByPlayerID = new Objects.Dictionary<int, RmcLeagueAPI.PositionInfo>();
            foreach (var positionInfo in PositionInfoList)
            {
                // Dictionary.Add throws if two position entries share a PlayerID.
                positionInfoByPlayerID.Add(positionInfo.PlayerID, positionInfo);
            }

            RankingUserModelByPlayerID = new Objects.Dictionary<uint, RmcRankingUserModel>();
            RmcRankingUserModelBuilder rankingUserModelBuilder = new RmcRankingUserModelBuilder();
            // Builds models in league member order; a member lacking user or score data aborts the
            // whole job with an exception, and a member absent from the position list throws at
            // the indexer lookup.
            foreach(int playerID in playerIDs)
            {
                if (!userDataDict.ContainsKey (playerID) || userDataDict [playerID] == null)
                {
                    throw new Exception(string.Format("Failed to get UserData PlayerID:{0}", playerID));
                }
                
                if (!scoreDataDict.ContainsKey(playerID) || scoreDataDict[playerID] == null)
                {
                    throw new Exception(string.Format("Failed to get UserRankMatchScoreData PlayerID:{0}", playerID));
                }

                UserDataEntry userData = userDataDict[playerID];
                UserRankMatchScoreDataEntry scoreData = scoreDataDict[playerID];
                RmcLeagueAPI.PositionInfo positionInfo = positionInfoByPlayerID[playerID];
                bool isMyself = playerID == myPlayerID;
                RmcRankingUserModel rankingUserModel = rankingUserModelBuilder.BuildForRankingListCell(
                    isMyself, ((uint)playerID), userData, scoreData, positionInfo);
                RankingUserModelByPlayerID.Add((uint)playerID, rankingUserModel);
            }

            // Set last, so a poller never sees a partly built dictionary.
            HasFinishedRetrieving = true;
        }

        /// <summary>
        /// Snapshot of the local player's ranking position together with the RmcTime.Now value at
        /// which it was computed.
        /// </summary>
        public class RankingPositionInfo
        {
            public RankingPositionInfo(uint position, long checkedTime)
            {
                CheckedTime = checkedTime;
                Position = position;
            }

            public uint Position { get; private set; }
            public long CheckedTime { get; private set; }
        }
    }
}
