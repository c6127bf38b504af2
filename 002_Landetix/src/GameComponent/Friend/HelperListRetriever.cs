/*
 * Collects helper candidates. It takes the player IDs stored in the local UserHelperData entries,
 * asks the server for those players' data, and turns each matched entry into a
 * FriendCharacterModel for a friend or non-friend helper. StartRetrieveHelperList runs
 * RetrieveHelperList as a job; that job sends the request and then yields every frame until the
 * request's callback sets HasFinishedRetrieving. When a war field with a limited theme was given,
 * the finished list is cut down to the helpers the theme accepts, falling back to the first helper
 * if none pass. Callers should read HelperModels only once HasFinishedRetrieving is true.
 */
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Library;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Model.Friend;
using Landetix.Model.ChallengeWarField;
using Landetix.Model.WarField;
using Landetix.TransactionObject;
using TeldaRel;
using System;

namespace Landetix.GameComponent.Friend
{
    public class HelperListRetriever
	{
	    public List<FriendCharacterModel> HelperModels { get; private set; }
        /// <summary>
        /// False while a retrieval is in progress; it becomes true only at the end of
        /// GetHelperPlayerDataCallback.
        /// </summary>
        public bool HasFinishedRetrieving { get; private set; }
        public bool HasLimitedWarField { get; private set; }
        public WarFieldThemeModelBase WarFieldThemeModel { get; private set; }

        public const int ItemNum = 10;

        /// <summary>
        /// Kept between the request and its callback so that the callback can pair each local entry
        /// with the server's data.
        /// </summary>
        List<UserHelperDataEntry> userHelperDataEntries;

        /// <summary>
        /// 現在のダンジョンテーマ
        /// </summary>
        public HelperListRetriever(WarFieldModel warFieldModel = null)
        {
            // If a warFieldModel is given it must carry a LimitedWarFieldThemeModel, because
            // HasLimitedMaster is called on it. With no model the fields stay false and null, and
            // no filtering happens.
            this.HasLimitedWarField = (warFieldModel != null) ? warFieldModel.LimitedWarFieldThemeModel.HasLimitedMaster() : false;
            this.WarFieldThemeModel = (warFieldModel != null) ? warFieldModel.LimitedWarFieldThemeModel : null;
        }

        public void StartRetrieveHelperList()
        {
            // The iterator body does not run here. It starts when the job manager first advances
            // it, so the exception for empty entries is raised inside the job.
            var job = new TeldaRel.Job(RetrieveHelperList(), "RetrieveHelperList");
            JobManager.Run(job);
        }

        IEnumerator RetrieveHelperList()
        {
            HasFinishedRetrieving = false;

            var userHelperDataDao = TeldaRel.Transaction.Dao.GetInstance<UserHelperData>();
            userHelperDataEntries = userHelperDataDao.Entries<UserHelperDataEntry>();
            if (userHelperDataEntries.Count == 0) {
                throw new System.Exception("UserHelpData has not been set up!");
            }

            // HashSet.Add returns false for an ID already seen, so each player is requested once,
            // in first-seen order: entries with IDs 5, 7, 5 give [5, 7].
            var idSet = new HashSet<uint>();
            var idList = new List<int>();
            foreach (var userHelperData in userHelperDataEntries) {
                if (idSet.Add(userHelperData.PlayerID)) {
                    idList.Add((int)userHelperData.PlayerID);
                }
            }

            // The server reply arrives through GetHelperPlayerDataCallback, and that callback is
            // what ends the wait below.
            GetHelperPlayerData(idList.ToArray());

            while (!HasFinishedRetrieving) {
                yield return null;
            }
        }

        void GetHelperPlayerData(int[] ids)
        {
            var dataFilter = new[] {
                "UserData"
            };
            // Only the UserData part of each player's data is requested.
            TransactionManager.EnqueueAndExec(
                new SakashoGetFriendDataByID(ids, dataFilter,
                                             GetHelperPlayerDataCallback));
        }

        /// <summary>
        /// ダンジョン制限が掛かっているか
        /// </summary>
        /// <returns></returns>
        bool IsLimitedWarField()
        {
            return (this.HasLimitedWarField && this.WarFieldThemeModel != null);
        }

        void GetHelperPlayerDataCallback(IDSearchedPlayerDao idSearchedPlayerDao)
        {
            var searchedPlayerModels = new Dictionary<uint, SearchedPlayerModel>();
            var kSearchedPlayerModelBuilder = new SearchedPlayerBuilder();
            // Dictionary.Add throws on a repeated key, so each ID may appear only once in the
            // reply; every searched model starts with FriendRelation.Unknown.
            foreach (var idSearchedPlayerDaoEntry in idSearchedPlayerDao.Entries<IDSearchedPlayerDaoEntry>()) {
                searchedPlayerModels.Add(
                    idSearchedPlayerDaoEntry.ID,
                    kSearchedPlayerModelBuilder.BuildBySearchedPlayerInfo(
                        idSearchedPlayerDaoEntry.ID,
                        idSearchedPlayerDaoEntry.SearchedPlayerInfo,
                        idSearchedPlayerDaoEntry.UpdatedAt,
                        FriendRelation.Unknown
                        )
                    );
            }

            // Create FriendCharacterModel from UserHelperDataEntry and IDSearchedPlayerDaoEntry.UpdatedAt
            var builder = new FriendCharacterModelBuilder();
            // Entries whose player the server did not return are skipped. Output order follows the
            // local entries, duplicates included.
            HelperModels = new List<FriendCharacterModel>();
            foreach (var userHelperDataEntry in userHelperDataEntries) {
                SearchedPlayerModel searchedPlayerModel;
                if (!searchedPlayerModels.TryGetValue(userHelperDataEntry.PlayerID, out searchedPlayerModel)) {
                    continue;
                }
                FriendCharacterModel friendCharacterModel = null;
                // The entry is updated from the server data before its FriendRelation is read, so
                // the choice between friend and non-friend uses the refreshed relation.
                userHelperDataEntry.UpdateBySearchedPlayerModel(searchedPlayerModel);
                if (userHelperDataEntry.FriendRelation == FriendRelation.Friend) {
                    friendCharacterModel = builder.BuildForFriendHelper(userHelperDataEntry, searchedPlayerModel);
                    HelperModels.Add(friendCharacterModel);
                } else {
                    friendCharacterModel = builder.BuildForNonFriendHelper(userHelperDataEntry, searchedPlayerModel);
                    HelperModels.Add(friendCharacterModel);
                }
            }

            //IEnumeratorだが実行するまで中の処理が走らないのでenumerator.MoveNext()で処理を走らせる
            var enumerator = LimitedWarFieldFilteredRoutine();
            while(enumerator.MoveNext());

            // Set only after filtering, so readers waiting on the flag never see the unfiltered
            // list.
            HasFinishedRetrieving = true;
        }

        // ダンジョン制限下にいるかによって、助っ人リストを返す 
        IEnumerator LimitedWarFieldFilteredRoutine()
        {
            //制限が掛かっていなければそのまま帰る
            if (!IsLimitedWarField()) {
                yield break;
            }

            //新規リストを作る(エラーの原因見つからなかったので、作りなおして対策）
            List<FriendCharacterModel> filteredList = new List<FriendCharacterModel>();

            // With helpers A, B and C where only B passes, the result is [B]; if none pass, the
            // fallback below gives [A].
            foreach (var model in HelperModels) {
                // 制限に合致したヘルパーだけを抽出する
                if (WarFieldThemeModel.FriendFilteredCondition(model)) {
                    filteredList.Add(model);
                }
            }
            // 制限に合致するヘルパーがいなければ、先頭のHelperを追加する
            if (MethodExtensionForMonoBehaviour.IsNullOrEmpty<FriendCharacterModel>(filteredList) && HelperModels.Count > 0) {
                // HelperModels has at least one entry here, checked just above.
                var defaultHelperList = HelperModels[0];

                filteredList.Add(defaultHelperList);
            }

            // The old list object is emptied before it is replaced, so any caller still holding a
            // reference to it sees no helpers.
            HelperModels.Clear();
            HelperModels = filteredList;
            yield break; 
	    }
	}
}
