/*
 * Holds the data shown on a player profile: the character card, grade, rank and honor progress,
 * character dictionary counts and favorite trophies. The parameterless constructor fills
 * everything from the local UserModel and stored data. The FriendCharacterModel constructor starts
 * another player at grade 0, rank 1, honor 0, no favorites and zero registered entries, and only
 * ProcessSakashoGetAnyPlayerDataResult overwrites those values. That happens when the caller runs
 * the GetInitializer coroutine, which fetches the player's remote data, optionally gathers the
 * viewer's friend IDs, and hands both back through a callback once every request has finished.
 * IsOwn gates the members that write local user data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Friend;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using Landetix.Model.Friend;
using Landetix.Model.Inventory;
using Landetix.Model.Item;
using Landetix.TransactionObject;
using UnityEngine;

namespace Landetix.Model.Profile
{
    public class ProfileUserModel
    {
        /// <summary>
        /// Passed to SakashoGetFriends together with 1 in GetFriends. Only the entries from that
        /// single request are collected.
        /// </summary>
        public static readonly int FriendRetrieveCount = 100;
        /// <summary>
        /// Replaced as a whole by a refresh or a remote fetch, and exposed only as a copy.
        /// </summary>
        private List<IUserFavoriteTrophyDataEntry> userFavoriteTrophyDataEntries;
        /// <summary>
        /// Supplies GradeID and GradeCategory. GradeName is copied from it only where the code
        /// reassigns both.
        /// </summary>
        private GradeMasterEntry gradeEntry;

        public ProfileUserModel()
        {
            UserModel userModel = ModelFacade.Get<UserModel>();
            FriendCharacterModel = GetOwnFriendCharacterModel(userModel);

            gradeEntry = GetGradeEntry(userModel.Grade);
            userFavoriteTrophyDataEntries = GetUserFavoriteTrophyDataEntries();

            IsOwn = true;

            // For the own profile, both the registered and total dictionary counts come from
            // statistics computed at the current Unix time.
            long nowTimestamp = DateUtil.UnixTimeAsSecs();
            var characterDictionaryStatisticBuilder = new CharacterDictionaryStatisticBuilder();
            var characterDictionaryStatisticModel = characterDictionaryStatisticBuilder.BuildByTimestamp(nowTimestamp);

            DictionaryRegistered = characterDictionaryStatisticModel.Registered;
            DictionaryTotal = characterDictionaryStatisticModel.Total;

            GradeName = gradeEntry.Name;
            Rank = userModel.Rank;
            Honor = userModel.Honor;

            IsShowGrade = true;
        }

        public ProfileUserModel(FriendCharacterModel friendCharacterModel)
        {
            FriendCharacterModel = friendCharacterModel;

            // Grade entry 0 is looked up so GradeID and GradeCategory have a source before the
            // fetch. GradeName is set empty rather than taken from it.
            gradeEntry = GetGradeEntry(0);
            userFavoriteTrophyDataEntries = new List<IUserFavoriteTrophyDataEntry>();

            IsOwn = false;

            long nowTimestamp = DateUtil.UnixTimeAsSecs();
            var characterDictionaryStatisticBuilder = new CharacterDictionaryStatisticBuilder();
            var characterDictionaryStatisticModel = characterDictionaryStatisticBuilder.BuildByTimestamp(nowTimestamp);

            // The total needs no player data, so it is computed now. The registered count waits
            // for the player's own collection data.
            DictionaryRegistered = 0;
            DictionaryTotal = characterDictionaryStatisticModel.Total;

            GradeName = string.Empty;
            Rank = 1;
            Honor = 0;

            // Whether another player's grade is shown depends on their LastPlayTime through
            // FriendUtil. Own profiles always show it.
            IsShowGrade = FriendUtil.IsShowGradeEstimate(friendCharacterModel.LastPlayTime);
        }

        public uint PlayerID
        {
            get { return FriendCharacterModel.OwnerPlayerID; }
        }


        public FriendCharacterModel FriendCharacterModel { get; private set; }

        public uint GradeID
        {
            get { return gradeEntry.ID; }
        }

        public string GradeName { get; private set; }

        public bool IsShowGrade { get; private set; }

        public GradeCategory GradeCategory
        {
            get { return gradeEntry.Category; }
        }

        public bool IsOwn { get; private set; }

        public int DictionaryRegistered { get; private set; }

        public int DictionaryTotal { get; private set; }
        public int Rank { get; private set; }

        public int RankMax
        {
            get { return GetRankMax(); }
        }

        public bool IsRankMax
        {
            get { return GetIsRankMax(Rank); }
        }

        public int Honor { get; private set; }

        public float HonorRate
        {
            get { return GetHonorRate(Rank, Honor); }
        }

        /// <summary>
        /// Returns a new list on each call, so callers can change it without touching the stored
        /// one. The entries themselves are shared.
        /// </summary>
        public List<IUserFavoriteTrophyDataEntry> UserFavoriteTrophyDataEntries
        {
            get { return new List<IUserFavoriteTrophyDataEntry>(userFavoriteTrophyDataEntries); }
        }


        /// <summary>
        /// Builds the local player's card from UserModel, using this login's player ID and the
        /// current time as the last play time.
        /// </summary>
        private FriendCharacterModel GetOwnFriendCharacterModel(UserModel userModel)
        {
            // A nonzero UserCharacterID with no matching UserCharacterData entry is reset to 0 on
            // the shared UserModel as a side effect of building the card.
            if (userModel.UserCharacterID != 0)
            {
                UserCharacterData userCharacterData = DaoFacade.GetDao<UserCharacterData>();
                UserCharacterDataEntry userCharacterDataEntry =
                    (UserCharacterDataEntry)userCharacterData.GetEntry(userModel.UserCharacterID.ToString());
                if (userCharacterDataEntry == null)
                {
                    userModel.UserCharacterID = 0;
                }
            }

            var factoryBuilder = new InheritedTraitSlotStrategyBuilder();
            IInheritedTraitSlotStrategy slotStrategy = factoryBuilder.Build();
            
            var characterTypeElementModelBuilder = new CharacterTypeBuilder();
            uint characterTypeID = userModel.CharacterCurrentCharacterTypeID;
            // Falls back to the base character's type when the current type ID is invalid. Only
            // the built type element uses this resolved ID; the constructor's type argument still
            // passes CharacterCurrentCharacterTypeID unchanged.
            if (!CharacterTypeModel.IsCharacterTypeIDValid(characterTypeID))
            {
                characterTypeID = new CharacterBuilder().BuildByCharacterID(userModel.CharacterID).CharacterTypeID;
            }

            FriendCharacterModel ownFriendCharacterModel = new FriendCharacterModel(
                (uint) SakashoLoginSetting.PlayerId,
                userModel.Name,
                false,
                (uint) userModel.Rank,
                DateUtil.UnixTime(),
                userModel.CharacterID,
                userModel.CharacterExp,
                userModel.CharacterLuck,
                userModel.CharacterLimitBreakLevel,
                userModel.CharacterCurrentCharacterTypeID,
                userModel.CharacterMaturedCharacterTypeIDs,
                userModel.InheritedTraits, slotStrategy,
                TraitModelBuilder.BuildByTraitIDs,
                characterTypeElementModelBuilder.BuildMaturedEffectByCharacterTypeIDs(
                    userModel.CharacterMaturedCharacterTypeIDs),
                characterTypeElementModelBuilder.BuildByID(characterTypeID)
            );
            return ownFriendCharacterModel;
        }


        /// <summary>
        /// The grade row is keyed by the decimal string of the ID.
        /// </summary>
        private GradeMasterEntry GetGradeEntry(uint gradeID)
        {
            GradeMaster gradeMaster = DaoFacade.GetDao<GradeMaster>();
            return (GradeMasterEntry) gradeMaster.GetEntry(gradeID.ToString());
        }

        /// <summary>
        /// Only the own profile re-reads stored favorites; for another player the fetched list
        /// stays.
        /// </summary>
        public void RefreshUserFavoriteTrophyDataEntries()
        {
            if (IsOwn)
            {
                userFavoriteTrophyDataEntries = GetUserFavoriteTrophyDataEntries();
            }
        }


        /// <summary>
        /// Copies every UserFavoriteTrophyDataEntry from the heap-held UserFavoriteTrophyData into
        /// a fresh list typed by the interface.
        /// </summary>
        private List<IUserFavoriteTrophyDataEntry> GetUserFavoriteTrophyDataEntries()
        {
            UserFavoriteTrophyData userFavoriteTrophyData =
                HeapManager.Get(typeof(UserFavoriteTrophyData).ToString()) as UserFavoriteTrophyData;
            var userFavoriteTrophyDataEntries = new List<IUserFavoriteTrophyDataEntry>();
            userFavoriteTrophyData.Entries<UserFavoriteTrophyDataEntry>().ForEach(
                userFavoriteTrophyDataEntry =>
                    userFavoriteTrophyDataEntries.Add(userFavoriteTrophyDataEntry));

            return userFavoriteTrophyDataEntries;
        }


        /// <summary>
        /// Gives the fraction of the way from the current rank's required honor to the next rank's.
        /// For example, if rank 5 requires 100, rank 6 requires 300 and honor is 150, the result is
        /// (150-100)/(300-100) = 0.25. It is 0 when the next rank is missing or not unlocked, or
        /// the current rank has no row.
        /// </summary>
        private float GetHonorRate(int rank, int honor)
        {
            RankMaster rankMaster = HeapManager.Get(typeof(RankMaster).ToString()) as RankMaster;
            RankMasterEntry rankMasterEntry = rankMaster.FindFromRank(rank);
            RankMasterEntry nextRankMasterEntry = rankMaster.FindFromRank(rank + 1);

            if (nextRankMasterEntry == null || !nextRankMasterEntry.IsUnlock || rankMasterEntry == null)
            {
                return 0f;
            }

            return (float) (honor - rankMasterEntry.RequiredHonor)/
                   (float) (nextRankMasterEntry.RequiredHonor - rankMasterEntry.RequiredHonor);
        }


        /// <summary>
        /// Compares against RankMaster.MaxRank, whereas RankMax reads UserModel.RankMax.
        /// </summary>
        private bool GetIsRankMax(int rank)
        {
            RankMaster rankMaster = HeapManager.Get(typeof(RankMaster).ToString()) as RankMaster;
            return rank >= rankMaster.MaxRank;
        }


        private int GetRankMax()
        {
            return ModelFacade.Get<UserModel>().RankMax;
        }


        /// <summary>
        /// A coroutine driven by the caller, one step per yield. It starts the player data request
        /// and, if asked, the friend request, then yields null until both finish before passing
        /// this model and the collected friend IDs to the callback. The set is empty when friends
        /// were not requested.
        /// </summary>
        public IEnumerator GetInitializer(Action<ProfileUserModel,HashSet<uint>> callbackUserModel, bool shouldGetFriends)
        {
            Debug.Log("Getting PlayerID:" + PlayerID + "...");

            // Requests three named data sets for this one player. The result is applied by
            // ProcessSakashoGetAnyPlayerDataResult inside the transaction callback, before IsDone
            // lets the wait loop end.
            int[] playerIDs = {(int) PlayerID};
            string[] names = {"UserData", "UserItemCollectionData", "UserFavoriteTrophyData"};

            var sakashoGetAnyPlayerData = new SakashoGetAnyPlayerData(playerIDs, names,
                delegate(IList resultList)
                {
                    ProcessSakashoGetAnyPlayerDataResult(resultList);
                });
            ITransactionRequest transactionRequest = TransactionManager.EnqueueAndExec(sakashoGetAnyPlayerData);

            bool retrievingFriends = false;
            HashSet<uint> friendIDSet = new HashSet<uint>();
            if(shouldGetFriends)
            {
                // The flag is raised before GetFriends is called because, without Sakasho, its
                // callback runs at once and must be able to lower the flag before the wait loop
                // starts.
                retrievingFriends = true;
                GetFriends(delegate(List<FriendDaoEntry> resultFriends)
                {
                    resultFriends.ForEach(friend =>
                    {
                        // Duplicate IDs collapse into one entry in the set.
                        friendIDSet.Add(friend.ID);
                    });
                    retrievingFriends = false;
                });
            }

            while (!transactionRequest.IsDone || retrievingFriends)
            {
                yield return null;
            }

            if (callbackUserModel != null)
            {
                callbackUserModel(this, friendIDSet);
            }

            yield return null;
        }

        private void GetFriends(Action<List<FriendDaoEntry>> callback)
        {
            // Without Sakasho, the callback runs synchronously with an empty list.
            if(TransactionSetting.UseSakasho)
            {
                var sakashoGetFriends = new SakashoGetFriends(1, FriendRetrieveCount, 
                    delegate(int count, int previousPage, int currentPage, int nextPage, FriendDao friendDao)
                    {
                        List<FriendDaoEntry> resultFriends = friendDao.Entries<FriendDaoEntry>();
                        callback(resultFriends);
                    });

                TransactionManager.EnqueueAndExec(sakashoGetFriends);
            }
            else
            {
                callback(new List<FriendDaoEntry>());
            }
        }

        /// <summary>
        /// Walks every returned map, skipping any that is not a dictionary or whose player_id,
        /// compared as a string, differs from PlayerID. The first UserDataEntry found and the first
        /// UserFavoriteTrophyData dictionary win. Every UserItemCollectionData is gathered, but
        /// only the first is used.
        /// </summary>
        private void ProcessSakashoGetAnyPlayerDataResult(IList resultList)
        {
            UserDataEntry resultUserDataEntry = null;
            List<IUserFavoriteTrophyDataEntry> resultUserFavoriteTrophyDataEntry = null;
            var userItemCollectionDataList = new List<UserItemCollectionData>();

            foreach (var resultMap in resultList)
            {
                var resultListPlayerData = resultMap as IDictionary;

                if (resultListPlayerData == null)
                    continue;

                if (!resultListPlayerData.Contains("player_id") ||
                    PlayerID.ToString() != resultListPlayerData["player_id"].ToString())
                {
                    continue;
                }

                var playerDataMap = (IDictionary) resultListPlayerData["player_data"];
                if (playerDataMap == null)
                {
                    continue;
                }

                var tempUserData = playerDataMap["UserData"] as IDictionary;
                if (tempUserData != null)
                {
                    var newUserData = new UserData(tempUserData);
                    newUserData.ForEachEntry<UserDataEntry>(
                        delegate(UserDataEntry entry)
                        {
                            // Keeps only the first non-null entry across all maps.
                            if (entry != null && resultUserDataEntry == null)
                                resultUserDataEntry = entry;
                        }
                    );
                }

                var tempUserItemCollectionData = playerDataMap["UserItemCollectionData"] as IDictionary;
                if (tempUserItemCollectionData != null)
                {
                    var newUserItemCollectionData = new UserItemCollectionData(tempUserItemCollectionData);
                    userItemCollectionDataList.Add(newUserItemCollectionData);
                }

                if (playerDataMap.Contains("UserFavoriteTrophyData"))
                {
                    if (resultUserFavoriteTrophyDataEntry == null)
                    {
                        var userFavoriteTrophyDataDict =
                            playerDataMap["UserFavoriteTrophyData"] as IDictionary;
                        if (userFavoriteTrophyDataDict != null)
                        {
                            resultUserFavoriteTrophyDataEntry = new List<IUserFavoriteTrophyDataEntry>();

                            // Each value that is itself a dictionary becomes one favorite entry.
                            // Keys are ignored, and values of any other type are skipped.
                            foreach (DictionaryEntry kvp in userFavoriteTrophyDataDict)
                            {
                                var favoriteTrophyDict = kvp.Value as IDictionary;
                                if (favoriteTrophyDict != null)
                                {
                                    var newUserFavoriteTrophyDataEntry = new UserFavoriteTrophyDataEntry(favoriteTrophyDict);
                                    resultUserFavoriteTrophyDataEntry.Add(
                                        (IUserFavoriteTrophyDataEntry) newUserFavoriteTrophyDataEntry);
                                }
                            }
                        }
                    }
                }
            }

            // Without user data, the earlier grade, rank and honor stay and only a failure is
            // logged.
            if (resultUserDataEntry != null)
            {
                gradeEntry = GetGradeEntry(resultUserDataEntry.Grade);
                GradeName = gradeEntry.Name;
                Rank = resultUserDataEntry.Rank;
                Honor = resultUserDataEntry.Honor;

                Debug.Log("Getting PlayerID:" + PlayerID + " Success!");
            }
            else
            {
                Debug.Log("Getting PlayerID:" + PlayerID + " Failed!");
            }

            // DictionaryRegistered changes only when collection data came back.
            if (userItemCollectionDataList.Count >= 1)
            {
                var characterDictionaryStatisticModel =
                    GetCharacterDictionaryStatisticModel(userItemCollectionDataList[0]);
                DictionaryRegistered = characterDictionaryStatisticModel.Registered;
                Debug.Log("Getting PlayerID:" + PlayerID + "userItemCollectionData Success!");
            }


            // Favorites are always replaced, either with the fetched list or with an empty one
            // when none was found.
            if (resultUserFavoriteTrophyDataEntry == null)
            {
                resultUserFavoriteTrophyDataEntry = new List<IUserFavoriteTrophyDataEntry>();
            }

            userFavoriteTrophyDataEntries = resultUserFavoriteTrophyDataEntry;
        }


        /// <summary>
        /// Only for the own profile: it stores the chosen favorite character on UserModel, sets
        /// HasSetFavoriteCharacterInProfile, rebuilds FriendCharacterModel so the card reflects the
        /// change, then calls HeapManager.UpdateDirtyDao. Other profiles ignore the call.
        /// </summary>
        public void SetCharacterModel(UserCharacterModel userCharacterModel)
        {
            if (IsOwn)
            {
                UserModel userModel = ModelFacade.Get<UserModel>();
                userModel.SetFavoriteCharacter(userCharacterModel);
                userModel.HasSetFavoriteCharacterInProfile = true;
                FriendCharacterModel = GetOwnFriendCharacterModel(userModel);
                HeapManager.UpdateDirtyDao();
            }
        }

        /// <summary>
        /// Turns raw collection data into models, then computes dictionary statistics as of now. It
        /// supplies the registered count for a fetched player.
        /// </summary>
        public CharacterDictionaryStatisticModel GetCharacterDictionaryStatisticModel(
            UserItemCollectionData userItemCollectionData)
        {
            var userItemCollectionModelBuilder = new UserItemCollectionModelBuilder();
            List<UserItemCollectionModel> userItemCollectionModelList =
                userItemCollectionModelBuilder.BuildByUserItemCollectionData(userItemCollectionData);

            long nowTimestamp = DateUtil.UnixTimeAsSecs();
            var characterDictionaryStatisticBuilder = new CharacterDictionaryStatisticBuilder();
            CharacterDictionaryStatisticModel characterDictionaryStatisticModel =
                characterDictionaryStatisticBuilder.BuildByItemCollectionList(nowTimestamp, userItemCollectionModelList);
            return characterDictionaryStatisticModel;
        }
    }
}
