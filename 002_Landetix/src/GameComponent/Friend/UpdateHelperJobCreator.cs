/*
 * Builds a serial job that refreshes the stored helper list. Friends are fetched and turned into
 * FriendModels, and up to five recently active friends who are off cooldown are picked. Non-friend
 * players of similar character rarity are then searched to fill the rest of ten slots, and the
 * UserHelperData store is cleared and refilled with the picks. The nested retrievers write into
 * this creator's lists and friend ID set, and each StartSearch coroutine waits on a flag set by
 * its server callbacks, so the five steps must run in the order Create adds them.
 */
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.PlayerData;
using Landetix.TransactionObject;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Landetix.GameComponent.Friend
{
	public class UpdateHelperJobCreator
	{
		/// <summary>
		/// Holds the picks made by SelectFromFriends; RetrieveNonFriend also reads its count to
		/// size the non-friend fill.
		/// </summary>
		private List<UserHelperDataEntry> chosenFriends = new List<UserHelperDataEntry>();

		private List<UserHelperDataEntry> chosenNonFriends = new List<UserHelperDataEntry>();

		/// <summary>
		/// IDs of every friend returned by the server. RetrieveFriends fills it, and
		/// RetrieveNonFriend uses it to drop friends from the search results.
		/// </summary>
		private HashSet<uint> chosenFriendsIDSet;

		/// <summary>
		/// Set when no real non-friend was found; SelectFromNonFriends then keeps helpers that
		/// carry the player's own ID.
		/// </summary>
		private bool hasCreatedTemporaryHelpers;

		/// <summary>
		/// Total helper slots; also the page size of the non-friend search.
		/// </summary>
		private const int MaxNum = 10;

		public List<Model.Friend.FriendModel> FriendModels
		{
			get;
			private set;
		}

		public List<Model.Friend.SearchedPlayerModel> NonFriendModels
		{
			get;
			private set;
		}

		public UpdateHelperJobCreator()
		{
			this.FriendModels = new List<Model.Friend.FriendModel>();
			this.NonFriendModels = new List<Model.Friend.SearchedPlayerModel>();
		}

		/// <summary>
		/// The order matters: RetrieveNonFriend needs chosenFriendsIDSet from RetrieveFriends and
		/// the chosenFriends count from SelectFromFriends.
		/// </summary>
		public IJob Create()
		{
			SerializeJob serializeJob = new SerializeJob("UpdateHelperDataJob");
			Landetix.GameComponent.Friend.UpdateHelperJobCreator.RetrieveFriends retrieveFriends = new Landetix.GameComponent.Friend.UpdateHelperJobCreator.RetrieveFriends(this);
			serializeJob.AddJob(new Job(retrieveFriends.StartSearch(), "RetrieveFriends"), false);
			serializeJob.AddJob(new Job(this.SelectFromFriends(), "SelectFromFriends"), false);
			Landetix.GameComponent.Friend.UpdateHelperJobCreator.RetrieveNonFriend retrieveNonFriend = new Landetix.GameComponent.Friend.UpdateHelperJobCreator.RetrieveNonFriend(this);
			serializeJob.AddJob(new Job(retrieveNonFriend.StartSearch(false), "RetrieveNonFriends"), false);
			serializeJob.AddJob(new Job(this.SelectFromNonFriends(), "SelectFromNonFriends"), false);
			serializeJob.AddJob(new Job(this.MergeData(), "MergeData"), false);
			return serializeJob;
		}

		private IEnumerator SelectFromFriends()
		{
			// Sorts the most recently played friends first, because b minus a is positive when b
			// played later; with times 200 and 100, the friend at 200 comes first.
			this.FriendModels.Sort((Model.Friend.FriendModel a, Model.Friend.FriendModel b) => (int)(b.LastPlayTime - a.LastPlayTime));
			this.chosenFriends = new List<UserHelperDataEntry>();
			long currentTimeInSec = DateUtil.UnixTime() / 1000L;
			foreach (Model.Friend.FriendModel friendModel in this.FriendModels)
			{
				global::Debug.Log(string.Format("<color=cyan>currentTimeInSec:{0}, LastHelpTime:{1}, LastPlayTime:{2}</color>", new object[]{
					currentTimeInSec,
					friendModel.LastHelpTime,
					friendModel.LastPlayTime
				}));
				// Friends who helped within the last 7200 seconds are skipped; with now at 10000
				// and LastHelpTime at 5000 the gap is 5000, so that friend is skipped.
				if (currentTimeInSec - friendModel.LastHelpTime <= 7200L)
				{
					continue;
				}
				// A friend whose last help is newer than their last play must wait a full 86400
				// seconds after that help; with now 100000, help 90000 and play 80000 the gap is
				// 10000, so they are skipped.
				if (friendModel.LastHelpTime > friendModel.LastPlayTime && currentTimeInSec - friendModel.LastHelpTime < 86400L)
				{
					continue;
				}
				this.chosenFriends.Add(new UserHelperDataEntry(friendModel));
				// At most five friends are taken, which leaves at least five of the ten slots for
				// non-friends.
				if (this.chosenFriends.Count >= 5)
				{
					break;
				}
			}
			yield break;
		}

		private IEnumerator SelectFromNonFriends()
		{
			uint myPlayerId = (uint)SakashoLoginSetting.PlayerId;
			this.chosenNonFriends = new List<UserHelperDataEntry>();
			foreach (Model.Friend.SearchedPlayerModel nonFriendModel in this.NonFriendModels)
			{
				// The player's own ID is dropped unless the list holds temporary helpers, which
				// are built with that ID.
				if (nonFriendModel.ID != myPlayerId || this.hasCreatedTemporaryHelpers)
				{
					this.chosenNonFriends.Add(new UserHelperDataEntry(nonFriendModel));
				}
			}
			yield break;
		}

		private IEnumerator MergeData()
		{
			// The store is replaced, not merged: friends are inserted first, then non-friends.
			UserHelperData userHelperDataDao = TeldaRel.Transaction.Dao.GetInstance<UserHelperData>();
			userHelperDataDao.Clear();
			foreach (UserHelperDataEntry friend in this.chosenFriends)
			{
				userHelperDataDao.InsertEntry(friend);
			}
			foreach (UserHelperDataEntry nonFriend in this.chosenNonFriends)
			{
				userHelperDataDao.InsertEntry(nonFriend);
			}
			yield break;
		}

		/// <summary>
		/// Fetches the friend list, then the friends' player data in batches, builds FriendModels
		/// into the parent and keeps UserEachFriendData in step. StartSearch finishes only when
		/// isProcessDone is set.
		/// </summary>
		private class RetrieveFriends
		{
			private bool isProcessDone;

			private Landetix.GameComponent.Friend.UpdateHelperJobCreator parent;

			private List<FriendDaoEntry> userFriendDaoEntries;

			private FriendDao friendDao;

			public RetrieveFriends(Landetix.GameComponent.Friend.UpdateHelperJobCreator parent)
			{
				this.parent = parent;
			}

			public IEnumerator StartSearch()
			{
				// The coroutine only waits; either the empty-list branch of GetFriendsCallback or
				// the end of SetupFriendModelsAndEachFriendData finishes it.
				TransactionManager.EnqueueAndExec(new SakashoGetFriends(1, 100, new SakashoGetFriendsCallback(this.GetFriendsCallback)));
				while (!this.isProcessDone)
				{
					yield return null;
				}
				yield break;
			}

			private void GetFriendsCallback(int count, int previousPage, int currentPage, int nextPage, FriendDao friendDao)
			{
				this.friendDao = friendDao;
				this.userFriendDaoEntries = friendDao.Entries<FriendDaoEntry>();
				// The set is created even when there are no friends, so RetrieveNonFriend can
				// always query it.
				this.parent.chosenFriendsIDSet = new HashSet<uint>();
				if (this.userFriendDaoEntries.Count <= 0)
				{
					this.isProcessDone = true;
					return;
				}
				List<int> friendIDList = new List<int>();
				foreach (FriendDaoEntry friendDaoEntry in this.userFriendDaoEntries)
				{
					friendIDList.Add((int)friendDaoEntry.ID);
					this.parent.chosenFriendsIDSet.Add(friendDaoEntry.ID);
				}
				this.GetFriendPlayerData(friendIDList);
			}

			private void GetFriendPlayerData(List<int> idList)
			{
				string[] names = new string[]{
					"UserData"
				};
				// Number of 30-ID batches, rounded up: 65 IDs give 64 / 30 + 1 = 3 batches of 30,
				// 30 and 5.
				int maxPageOfFriends = (idList.Count - 1) / 30 + 1;
				int pageCount = 0;
				Dictionary<uint, IDSearchedPlayerDaoEntry> friendPlayerDataDict = new Dictionary<uint, IDSearchedPlayerDaoEntry>();
				// Each batch response adds its players to the shared dictionary. Only the response
				// that brings pageCount up to maxPageOfFriends starts the model setup job,
				// whatever order the responses arrive in.
				SakashoGetFriendDataByIDCallback callback = delegate(IDSearchedPlayerDao idSearchedPlayerDao)
				{
					foreach (IDSearchedPlayerDaoEntry iDSearchedPlayerDaoEntry in idSearchedPlayerDao.Entries<IDSearchedPlayerDaoEntry>())
					{
						friendPlayerDataDict.Add(iDSearchedPlayerDaoEntry.ID, iDSearchedPlayerDaoEntry);
					}
					pageCount++;
					if (pageCount == maxPageOfFriends)
					{
						IJob job = new Job(this.SetupFriendModelsAndEachFriendData(friendPlayerDataDict), "SetupFriendModels");
						JobManager.Run(job);
					}
				};
				// Consumes idList by taking the first 30 IDs on each pass, so the caller's list is
				// empty afterwards.
				while (idList.Count > 0)
				{
					int batchSize = Math.Min(30, idList.Count);
					List<int> batchIDList = idList.GetRange(0, batchSize);
					idList.RemoveRange(0, batchSize);
					TransactionManager.EnqueueAndExec(new SakashoGetFriendDataByID(batchIDList.ToArray(), names, callback, null));
				}
			}

			private IEnumerator SetupFriendModelsAndEachFriendData(Dictionary<uint, IDSearchedPlayerDaoEntry> friendPlayerDataDict)
			{
				UserEachFriendData eachFriendDataDao = TeldaRel.Transaction.Dao.GetInstance<UserEachFriendData>();
				Model.Friend.FriendBuilder friendBuilder = new Model.Friend.FriendBuilder();
				Dictionary<uint, UserEachFriendDataEntry> eachFriendDataDict = new Dictionary<uint, UserEachFriendDataEntry>();
				// The first pass removes duplicate UserEachFriendData rows for the same player,
				// keeping the first one met, so each player maps to one row.
				using (List<UserEachFriendDataEntry>.Enumerator enumerator = eachFriendDataDao.Entries<UserEachFriendDataEntry>().GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						UserEachFriendDataEntry eachFriendDataEntry = enumerator.Current;
						if (eachFriendDataDict.ContainsKey(eachFriendDataEntry.PlayerID))
						{
							eachFriendDataDao.RemoveEntry(eachFriendDataEntry.ID.ToString());
						}
						else
						{
							eachFriendDataDict.Add(eachFriendDataEntry.PlayerID, eachFriendDataEntry);
						}
					}
				}
				int count = 0;
				foreach (FriendDaoEntry friendDaoEntry in this.userFriendDaoEntries)
				{
					uint playerID = friendDaoEntry.ID;
					// A friend whose player data did not come back is logged and left out of
					// FriendModels.
					if (!friendPlayerDataDict.ContainsKey(playerID))
					{
						global::Debug.LogError(string.Format("Could not get PlayerData of the friend ID:{0}.", playerID));
					}
					else
					{
						IDSearchedPlayerDaoEntry iDSearchedPlayerDaoEntry = friendPlayerDataDict[playerID];
						UserEachFriendDataEntry userEachFriendDataEntry = null;
						// A friend with no UserEachFriendData row gets a new row inserted.
						if (!eachFriendDataDict.ContainsKey(playerID))
						{
							userEachFriendDataEntry = new UserEachFriendDataEntry(playerID);
							eachFriendDataDao.InsertEntry(userEachFriendDataEntry);
						}
						else
						{
							userEachFriendDataEntry = eachFriendDataDict[playerID];
						}
						this.parent.FriendModels.Add(friendBuilder.Build(friendDaoEntry, userEachFriendDataEntry, iDSearchedPlayerDaoEntry.SearchedPlayerInfo));
						count++;
						// Yields after the 39th, 79th and every further 40th model, which spreads
						// the work over several frames.
						if (count % 40 == 39)
						{
							yield return null;
						}
					}
				}
				// The last pass deletes UserEachFriendData rows whose player is no longer in the
				// fetched friend list.
				foreach (UserEachFriendDataEntry eachFriendDataEntry in eachFriendDataDao.Entries<UserEachFriendDataEntry>())
				{
					if (this.friendDao.GetEntry(eachFriendDataEntry.PlayerID.ToString()) == null)
					{
						eachFriendDataDao.RemoveEntry(eachFriendDataEntry.ID.ToString());
					}
				}
				this.isProcessDone = true;
				yield break;
			}
		}

		/// <summary>
		/// Searches for non-friend players to fill the remaining helper slots. If none are found it
		/// searches again without the rarity window, and if that also finds none it fills the list
		/// with temporary helpers.
		/// </summary>
		private class RetrieveNonFriend
		{
			private bool isProcessDone;

			private Landetix.GameComponent.Friend.UpdateHelperJobCreator parent;

			/// <summary>
			/// Limits the search without rarity criteria to a single retry.
			/// </summary>
			private bool hasSearchedWithoutRarityCriteria;

			public RetrieveNonFriend(Landetix.GameComponent.Friend.UpdateHelperJobCreator parent)
			{
				this.parent = parent;
			}

			public IEnumerator StartSearch(bool ignoreRarity = false)
			{
				int rarity = (int)Model.ModelFacade.Get<Model.UserModel>().CharacterRarity;
				SakashoPlayerCriteria criteria = null;
				if (ignoreRarity)
				{
					criteria = SakashoPlayerCriteria.NewCriteriaFromTo("character_rarity", new int?(1), null);
				}
				else
				{
					// Uses a window of one rarity step either side: rarity 3 searches 2 to 4,
					// while ignoreRarity searches from 1 with no upper bound.
					criteria = SakashoPlayerCriteria.NewCriteriaFromTo("character_rarity", new int?(rarity - 1), new int?(rarity + 1));
				}
				string[] names = new string[]{
					"UserData"
				};
				// Random order, first page, MaxNum players per page.
				SakashoPlayerData.SearchOrder order = SakashoPlayerData.SearchOrder.rnd;
				int page = 1;
				int ipp = UpdateHelperJobCreator.MaxNum;
				TransactionManager.EnqueueAndExec(new SakashoSearchForPlayer(criteria, names, order, page, ipp, new SakashoSearchForPlayerCallback(this.SearchForPlayerCallback)));
				while (!this.isProcessDone)
				{
					yield return null;
				}
				yield break;
			}

			private void SearchForPlayerCallback(SearchedPlayerDao searchedPlayerDao, int previousPage, int currentPage, int nextPage)
			{
				List<SearchedPlayerDaoEntry> searchedPlayerEntries = searchedPlayerDao.Entries<SearchedPlayerDaoEntry>();
				Model.Friend.SearchedPlayerBuilder searchedPlayerBuilder = new Model.Friend.SearchedPlayerBuilder();
				uint myID = (uint)SakashoLoginSetting.PlayerId;
				// SelectFromFriends has already run, so with 3 friends chosen 7 slots remain;
				// since it picks at most five, at least five slots remain.
				int remainingSlotCount = UpdateHelperJobCreator.MaxNum - this.parent.chosenFriends.Count;
				int addedCount = 0;
				foreach (SearchedPlayerDaoEntry searchedPlayerDaoEntry in searchedPlayerEntries)
				{
					// Players in the friend ID set and the player themself are skipped; IsFriend
					// only decides the relation of the players kept.
					if (!this.parent.chosenFriendsIDSet.Contains(searchedPlayerDaoEntry.ID))
					{
						if (searchedPlayerDaoEntry.ID != myID)
						{
							Model.Friend.FriendRelation relation = (!searchedPlayerDaoEntry.IsFriend) ? Model.Friend.FriendRelation.Unrelated : Model.Friend.FriendRelation.Friend;
							this.parent.NonFriendModels.Add(searchedPlayerBuilder.BuildBySearchedPlayerInfo(searchedPlayerDaoEntry.ID, searchedPlayerDaoEntry.SearchedPlayerInfo, searchedPlayerDaoEntry.UpdatedAt, relation));
							addedCount++;
							if (addedCount >= remainingSlotCount)
							{
								break;
							}
						}
					}
				}
				// An empty list triggers the fallbacks.
				if (this.parent.NonFriendModels.Count == 0)
				{
					if (!this.hasSearchedWithoutRarityCriteria)
					{
						this.hasSearchedWithoutRarityCriteria = true;
						// The retry runs as a separate job on this same instance and returns
						// without setting isProcessDone, so the first StartSearch keeps waiting
						// until the retry's callback sets the flag for both.
						IJob job = new Job(this.StartSearch(true), "RetrieveNonFriendshWithoutRarityCriteria");
						JobManager.Run(job);
						return;
					}
					this.parent.hasCreatedTemporaryHelpers = true;
					// Replaces the list with temporary helpers and marks the parent so that
					// SelectFromNonFriends keeps them.
					this.parent.NonFriendModels = this.CreateTemporaryNonFriendHelpers(remainingSlotCount);
				}
				this.isProcessDone = true;
			}

			private List<Model.Friend.SearchedPlayerModel> CreateTemporaryNonFriendHelpers(int neededCount)
			{
				List<Model.Friend.SearchedPlayerModel> temporaryHelpers = new List<Model.Friend.SearchedPlayerModel>();
				Model.Character.CharacterBuilder characterBuilder = new Model.Character.CharacterBuilder();
				Model.UserModel userModel = Model.ModelFacade.Get<Model.UserModel>();
				Model.Friend.SearchedPlayerInfomation dummy = Model.Friend.SearchedPlayerInfomation.CreateDummy();
				long principalLength = 0L;
				// At least one helper is made even when no slots remain.
				neededCount = UnityEngine.Mathf.Max(1, neededCount);
				for (int i = 0; i < neededCount; i++)
				{
					// Every helper is identical: the player's own ID, name, rank and favourite
					// clan with the dummy's character. An invalid character type ID from the dummy
					// is replaced by the type of the dummy's character ID.
					uint characterTypeID = dummy.CharacterCurrentCharacterTypeID;
					if (!Model.Character.CharacterType.CharacterTypeModel.IsCharacterTypeIDValid(characterTypeID))
					{
						characterTypeID = characterBuilder.BuildByCharacterID(dummy.CharacterID).CharacterTypeID;
					}
					Model.Friend.SearchedPlayerModel temporaryHelper = new Model.Friend.SearchedPlayerModel((uint)SakashoLoginSetting.PlayerId, userModel.Name, (uint)userModel.Rank, userModel.FavoriteClanID, dummy.CharacterID, dummy.CharacterExp, dummy.CharacterLuck, dummy.CharacterLimitBreakLevel, characterTypeID, dummy.CharacterMaturedCharacterTypeIDs, dummy.InheritedTraits, dummy.CharacterRarity, principalLength, Model.Friend.FriendRelation.Unrelated);
					temporaryHelpers.Add(temporaryHelper);
				}
				return temporaryHelpers;
			}
		}
	}
}
