/*
 * Runs the player's friend features: the friend list, received and sent friend requests, player
 * search by ID or by rarity, sending, accepting, refusing and deleting, and the invite code. Each
 * public operation queues a server transaction through TransactionManager and sets its Condition
 * property to Waiting. Its callback later stores results, builds models and moves the condition to
 * Available, an error value or Swallowed, so callers poll these conditions to learn the outcome.
 * Loading the friend list takes three steps: fetch the list, fetch player data in batches of
 * MaxIpp, then build models in a Job coroutine. The counts are shared: FriendCount is mirrored
 * into UserModel, ReceivedRequestCount is published through HeapManager, and FriendCount plus
 * SentRequestCount decides whether sending or accepting may go ahead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.Library.Resource;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.Friend;
using Landetix.TransactionObject;


namespace Landetix.GameComponent.Friend
{
    /// <summary>
    /// One instance holds all friend state for the session, and its results are read through
    /// properties and Condition values rather than returned from the public methods.
    /// </summary>
    public class FriendAgent : IInviteCodeRetriever
    {
        /// <summary>
        /// Equal to Int32.MaxValue and returned by GetInputPlayerIDAsInt when parsing fails; an
        /// input of "2147483647" parses successfully but is still rejected by SearchPlayerDataByID,
        /// because it matches this value.
        /// </summary>
        private const int InvalidPlayerID = 0x7fffffff;

        /// <summary>
        /// Page size for the received and sent request fetches, batch size for the friend
        /// player-data lookups, and divisor when computing the last page number.
        /// </summary>
        private const int MaxIpp = 30;

        private int friendCount;
        /// <summary>
        /// -1 means no count has arrived yet; because the setter publishes only on change, the
        /// first callback always publishes, even when the count is 0.
        /// </summary>
        private int receivedRequestCount = -1;
        /// <summary>
        /// Raw entries from the latest friend list callback; SetupFriendModels walks them in this
        /// order to build FriendModels.
        /// </summary>
        private List<FriendDaoEntry> userFriendDaoEntries;
        /// <summary>
        /// Entries of the currently loaded received-request page; RefuseFriendRequestsInPage
        /// refuses exactly these IDs.
        /// </summary>
        private List<FriendRequestDaoEntry> userReceivedRequestDaoEntries;
        private List<FriendRequestDaoEntry> userSentRequestDaoEntries;
        /// <summary>
        /// Filled by the auto-search callback and turned into AutoSearchedPlayerModels, without the
        /// player's own entry.
        /// </summary>
        private List<SearchedPlayerDaoEntry> searchedPlayerDaoEntries;

        private FriendModel friendModelOnDetailView;
        private FriendRequestModel friendRequestModelOnRequestApprovalView;

        /// <summary>
        /// Fetched once in the constructor; supplies the rarity for auto search and the friend
        /// limit, and receives FriendNumber whenever FriendCount changes.
        /// </summary>
        private UserModel userModel;

        public FriendAgent(IResourceCache resourceCache)
        {
            ResourceCache = resourceCache;

            FriendModelCondition = FriendModelCondition.Initialized;
            ReceivedRequestModelCondition = FriendRequestModelCondition.Initialized;
            RefuseFriendRequestCondition = RefuseFriendRequestCondition.Initialized;
            RefuseFriendRequestsInPageCondition = RefuseFriendRequestsInPageCondition.Initialized;
            AcceptFriendRequestCondition = AcceptFriendRequestCondition.Initialized;
            SentRequestModelCondition = FriendRequestModelCondition.Initialized;
            DeleteFriendRequestCondition = DeleteFriendRequestCondition.Initialized;
            DeleteFriendCondition = DeleteFriendCondition.Initialized;
            IDSearchedPlayerCondition = SearchedPlayerCondition.Initialized;
            SendFriendRequestCondition = SendFriendRequestCondition.Initialized;
            AutoSearchForPlayerCondition = AutoSearchForPlayerCondition.Initialized;
            InviteCode = null;
            // -1 until a count arrives; SendFriendRequest and AcceptFriendRequest add this value
            // to FriendCount in their capacity checks.
            SentRequestCount = -1;

            userModel = ModelFacade.Get<UserModel>();
            // Read only here; nothing in this class refreshes the limit later, so a rank change
            // needs a new FriendAgent.
            FriendsLimitBasedOnRank = userModel.CurrentFriendsLimit;

            // Pages are 1-based, and both request fetches default to page 1.
            CurrentPageOfReceivedRequests = 1;
            CurrentPageOfSentRequests = 1;

            CurrentFriendSortType = FriendSortType.Rank;
            CurrentFriendSortOrder = Order.Desc;
            FriendListScrollPosition = InvalidScrollPosition;
            ReceivedRequestsScrollPosition = InvalidScrollPosition;
            SentRequestsScrollPosition = InvalidScrollPosition;
            AutoSearchListScrollPosition = InvalidScrollPosition;

            FriendModels = new List<FriendModel>();
            ReceivedRequestModels = new List<FriendRequestModel>();
            SentRequestModels = new List<FriendRequestModel>();
            AutoSearchedPlayerModels = new List<SearchedPlayerModel>();
        }

        /// <summary>
        /// float.MaxValue marks a list whose scroll position has not been saved yet.
        /// </summary>
        public const float InvalidScrollPosition = float.MaxValue;

        public FriendModelCondition FriendModelCondition { get; private set; }
        public FriendRequestModelCondition ReceivedRequestModelCondition { get; private set; }
        public FriendRequestModelCondition SentRequestModelCondition { get; private set; }
        public SearchedPlayerCondition IDSearchedPlayerCondition { get; private set; }
        public SendFriendRequestCondition SendFriendRequestCondition { get; private set; }
        public RefuseFriendRequestCondition RefuseFriendRequestCondition { get; private set; }
        public RefuseFriendRequestsInPageCondition RefuseFriendRequestsInPageCondition { get; private set; }
        public AcceptFriendRequestCondition AcceptFriendRequestCondition { get; private set; }
        public DeleteFriendCondition DeleteFriendCondition { get; private set; }
        public DeleteFriendRequestCondition DeleteFriendRequestCondition { get; private set; }
        public SendFriendMessageCondition SendFriendMessageCondition { get; private set; }
        public AutoSearchForPlayerCondition AutoSearchForPlayerCondition { get; private set; }

        public string InputPlayerIDString { get; set; }
        public int FriendCount
        {
            get { return friendCount; }
            // Writes FriendNumber only when it differs, comparing it as int and storing the count
            // back as uint.
            set
            {
                friendCount = value;

                // If userModel is created, update the data of UserModel.FriendNumber.
                if (userModel != null)
                {
                    if ((int) userModel.FriendNumber != friendCount)
                    {
                        userModel.FriendNumber = (uint) friendCount;
                    }
                }
            }
        }

        public int ReceivedRequestCount
        {
            get { return receivedRequestCount; }
            // Publishes under the "ReceivedFriendRequestCount" heap key only when the value
            // changes, so repeated callbacks with the same count leave the heap untouched.
            private set
            {
                if (receivedRequestCount != value)
                {
                    receivedRequestCount = value;

                    // Share the number of received requests with other transactions through the HeapManager.
                    TeldaRel.Transaction.HeapManager.Remove("ReceivedFriendRequestCount");
                    TeldaRel.Transaction.HeapManager.Add("ReceivedFriendRequestCount", receivedRequestCount);
                }
            }
        }
        public int SentRequestCount { get; private set; }

        public float FriendListScrollPosition { get; set; }
        public float ReceivedRequestsScrollPosition { get; set; }
        public float SentRequestsScrollPosition { get; set; }
        public float AutoSearchListScrollPosition { get; set; }

        /// <summary>
        /// MaxPageOfReceivedRequests stays 0 until a callback with a nonzero count sets it, so this
        /// is false at first; with 61 requests the max page is 3, so page 2 reports true.
        /// </summary>
        public bool ReceivedRequestStillRemains { get { return CurrentPageOfReceivedRequests < MaxPageOfReceivedRequests; } }
        public bool SentRequestStillRemains { get { return CurrentPageOfSentRequests < MaxPageOfSentRequests; } }

        public IResourceCache ResourceCache { get; private set; }

        public FriendSortType CurrentFriendSortType { get; set; }
        public Order CurrentFriendSortOrder { get; set; }

        public List<FriendModel> FriendModels { get; private set; }
        public List<FriendRequestModel> ReceivedRequestModels { get; private set; }
        public List<FriendRequestModel> SentRequestModels { get; private set; }

        public List<SearchedPlayerModel> AutoSearchedPlayerModels { get; private set; }
        public SearchedPlayerModel IDSearchedPlayerModel { get; private set; }
        public string InviteCode { get; private set; }
        public int InviteCodeUsedCount { get; private set; }
        /// <summary>
        /// GetInviteCode sets InviteCode to string.Empty while the request runs, so this stays
        /// false until the callback delivers a non-empty code.
        /// </summary>
        public bool HasRetrievedInviteCode { get { return !String.IsNullOrEmpty(InviteCode); } }
        public int MaxPageOfReceivedRequests { get; private set; }
        public int CurrentPageOfReceivedRequests { get; private set; }
        public int MaxPageOfSentRequests { get; private set; }
        public int CurrentPageOfSentRequests { get; private set; }

        public int FriendsLimitBasedOnRank { get; private set; }

        /// <summary>
        /// Clears both lists before the request, so views polling FriendModels see an empty list
        /// while FriendModelCondition is Waiting.
        /// </summary>
        public void GetFriendList()
        {
            userFriendDaoEntries = new List<FriendDaoEntry>();
            FriendModels = new List<FriendModel>();

            GetFriendListInternal();
        }

        private void GetFriendListInternal()
        {
            // Requests page 1 with up to 100 entries; the player data for those entries is fetched
            // separately in GetFriendPlayerData.
            TransactionManager.EnqueueAndExec(new SakashoGetFriends(1, 100, GetFriendsCallback));
            FriendModelCondition = FriendModelCondition.Waiting;
        }

        private void GetFriendsCallback(int count, int previousPage, int currentPage, int nextPage, FriendDao userFriendDao)
        {
            userFriendDaoEntries = userFriendDao.Entries<FriendDaoEntry>();
            // The server's total goes through the FriendCount setter, which also updates
            // UserModel.FriendNumber.
            FriendCount = count;

            // With no friends, no player data is fetched and FriendModels stays as the empty list
            // GetFriendList created.
            if (FriendCount == 0)
            {
                FriendModelCondition = FriendModelCondition.NoFriends;
                return;
            }

            var idList = new List<int>();
            foreach (var entry in userFriendDaoEntries)
            {
                idList.Add((int) entry.ID);
            }

            GetFriendPlayerData(idList);
        }

        /// <summary>
        /// Splits the IDs into batches of MaxIpp, sends one transaction per batch, and builds
        /// models only after every batch callback has returned. The list passed in is emptied while
        /// batches are cut from it.
        /// </summary>
        private void GetFriendPlayerData(List<int> idList)
        {
            var queryElement = new[] { "UserData" };

            // Number of batches expected, for example 65 IDs gives (64/30)+1 = 3 batches of 30, 30
            // and 5.
            var maxPageOfFriends = (idList.Count - 1)/MaxIpp + 1;
            var pageCount = 0;
            // Shared by every batch callback through the closure, so results from all batches
            // accumulate in one dictionary keyed by player ID.
            var friendPlayerDataDict = new Dictionary<uint, IDSearchedPlayerDaoEntry>();

            var getFriendDataByIDCallback = new SakashoGetFriendDataByIDCallback(idSearchedPlayerDao =>
            {
                foreach (var entry in idSearchedPlayerDao.Entries<IDSearchedPlayerDaoEntry>())
                {
                    // Dictionary.Add throws if the same player ID arrives twice, whether within
                    // one batch or across batches.
                    friendPlayerDataDict.Add(entry.ID, entry);
                }

                pageCount++;
                // Batch responses are counted rather than matched, so model setup starts once the
                // number of responses equals the number of batches sent.
                if (pageCount == maxPageOfFriends)
                {
                    // Setup FriendModels. 
                    {
                        IJob setupFriendModelsJob = new Job(SetupFriendModels(friendPlayerDataDict), "SetupFriendModels");
                        JobManager.Run(setupFriendModelsJob);
                    }
                }
            });

            // Takes the first up-to-30 IDs and removes them, so each ID is sent in exactly one
            // batch.
            while (idList.Count > 0)
            {
                var count = Math.Min(MaxIpp, idList.Count);
                var idListInPage = idList.GetRange(0, count);
                idList.RemoveRange(0, count);

                TransactionManager.EnqueueAndExec(new SakashoGetFriendDataByID(idListInPage.ToArray(), queryElement, getFriendDataByIDCallback, null));
            }
        }

        /// <summary>
        /// Runs as a Job coroutine that builds one FriendModel per friend entry, in the order of
        /// userFriendDaoEntries, and sets FriendModelCondition when it finishes.
        /// </summary>
        private IEnumerator SetupFriendModels(Dictionary<uint, IDSearchedPlayerDaoEntry> friendPlayerDataDict)
        {
            var friendBuilder = new FriendBuilder();
            var eachFriendDataDao = TeldaRel.Transaction.Dao.GetInstance<UserEachFriendData>();
            var eachFriendDataDict = new Dictionary<uint, UserEachFriendDataEntry>();
            // Per-friend local data from the UserEachFriendData DAO, indexed by player ID for
            // lookup below; a duplicate PlayerID there makes Add throw.
            foreach (var eachFriendDataEntry in eachFriendDataDao.Entries<UserEachFriendDataEntry>())
            {
                eachFriendDataDict.Add(eachFriendDataEntry.PlayerID, eachFriendDataEntry);
            }
            
            var count = 0;
            foreach (var friendDaoEntry in userFriendDaoEntries)
            {
                var playerID = friendDaoEntry.ID;

                // One friend without player data stops the whole setup: models built so far remain
                // in FriendModels, and the condition becomes Swallowed instead of Available.
                if (!friendPlayerDataDict.ContainsKey(playerID))
                {
                    Debug.LogError(String.Format("Could not get PlayerData of the friend ID:{0}.", playerID));
                    FriendModelCondition = FriendModelCondition.Swallowed;
                    yield break;
                }

                var friendPlayerDaoEntry = friendPlayerDataDict[playerID];
                UserEachFriendDataEntry eachFriendDataEntry = null;
                // Friends with no stored per-friend data get a fresh entry built from their ID
                // alone.
                if (!eachFriendDataDict.ContainsKey(playerID))
                {
                    eachFriendDataEntry = new UserEachFriendDataEntry(playerID);
                }
                else
                {
                    eachFriendDataEntry = eachFriendDataDict[playerID];
                }

                FriendModels.Add(friendBuilder.Build(friendDaoEntry, eachFriendDataEntry, friendPlayerDaoEntry.SearchedPlayerInfo));

                count++;
                // Hands control back to the job runner once every 20 friends, after the 19th,
                // 39th, 59th and so on, so long lists are built over several steps.
                if (count%20 == 19)
                {
                    yield return null;
                }
            }
            FriendModelCondition = FriendModelCondition.Available;
        }
        
        /// <summary>
        /// Replaces the current page's entries and models before the request, so the list is empty
        /// while the condition is Waiting.
        /// </summary>
        public void GetReceivedRequests(int page = 1)
        {
            CurrentPageOfReceivedRequests = page;
            userReceivedRequestDaoEntries = new List<FriendRequestDaoEntry>();
            ReceivedRequestModels = new List<FriendRequestModel>();

            TransactionManager.EnqueueAndExec(new SakashoGetReceivedRequests(CurrentPageOfReceivedRequests, MaxIpp, GetReceivedRequestsCallback, null));
            ReceivedRequestModelCondition = FriendRequestModelCondition.Waiting;
        }

        private void GetReceivedRequestsCallback(int count, int previousPage, int currentPage, int nextPage, FriendRequestDao friendRequestDao)
        {
            userReceivedRequestDaoEntries = friendRequestDao.Entries<FriendRequestDaoEntry>();
            ReceivedRequestCount = count;

            if (ReceivedRequestCount == 0)
            {
                ReceivedRequestModelCondition = FriendRequestModelCondition.NoRequests;
                return;
            }

            // For example, 61 requests with 30 per page gives (60/30)+1 = 3 pages.
            MaxPageOfReceivedRequests = (ReceivedRequestCount - 1)/MaxIpp + 1;
            
            // A nonzero total with an empty page means the requested page is past the end, for
            // example after the last requests on it were refused; the previous page is fetched
            // instead.
            if (userReceivedRequestDaoEntries.Count == 0)
            {
                GetReceivedRequestsPreviousPage();
                return;
            }

            // IDs from the currently loaded FriendModels; a received request from one of them
            // means the friend list is out of date.
            var alreadyFriendIds = new HashSet<uint>();
            foreach (var friendModel in FriendModels)
            {
                alreadyFriendIds.Add(friendModel.ID);
            }

            var shouldFetchFriendList = false;
            var idList = new List<int>();
            foreach (var entry in userReceivedRequestDaoEntries)
            {
                idList.Add((int)entry.ID);

                if (alreadyFriendIds.Contains(entry.ID))
                {
                    shouldFetchFriendList = true;
                }
            }
            GetReceivedRequestsPlayerData(idList.ToArray());

            if (shouldFetchFriendList)
            {
                // Reloads the friend list in parallel with the request player-data fetch; the two
                // fill different model lists.
                GetFriendList();
            }
        }

        private void GetReceivedRequestsPreviousPage()
        {
            // Page 1 cannot step back, so the error is logged and ReceivedRequestModelCondition
            // remains Waiting.
            if (CurrentPageOfReceivedRequests <= 1)
            {
                Debug.LogError("Could not get the first page of the ReceivedRequests!");
                return;
            }

            CurrentPageOfReceivedRequests -= 1;
            // Calls GetReceivedRequests again, which clears the lists and queues a fresh fetch for
            // the earlier page.
            GetReceivedRequests(CurrentPageOfReceivedRequests);
        }

        private void GetReceivedRequestsPlayerData(int[] ids)
        {
            var queryElement = new[] { "UserData" };
            TransactionManager.EnqueueAndExec(new SakashoGetFriendDataByID(ids, queryElement, GetReceivedRequestsPlayerDataCallback, GetReceivedRequestsPlayerDataSwallowCallback));
        }

        /// <summary>
        /// Builds the models in the order of the page's entries, looking up each player's data by
        /// ID in the returned DAO.
        /// </summary>
        private void GetReceivedRequestsPlayerDataCallback(IDSearchedPlayerDao friendRequestPlayerDataDao)
        {
            var friendRequestBuilder = new FriendRequestBuilder();

            foreach (var entry in userReceivedRequestDaoEntries)
            {
                var playerID = entry.ID;
                // The DAO is indexed by the player ID as a string, so the uint ID is converted
                // before lookup.
                var idSearchedPlayerDaoEntry = friendRequestPlayerDataDao.GetEntry(playerID.ToString()) as IDSearchedPlayerDaoEntry;
                if (idSearchedPlayerDaoEntry == null)
                {
                    Debug.LogError(String.Format("Could not get PlayerData of the FriendRequest ID:{0}.", playerID));
                    ReceivedRequestModelCondition = FriendRequestModelCondition.Swallowed;
                    // A request whose player data is missing is logged and skipped, so
                    // ReceivedRequestModels can hold fewer items than the page has entries.
                    continue;
                }

                // Received requests are built as RequestReceived, while sent requests below use
                // RequestSent.
                const FriendRelation friendRelation = FriendRelation.RequestReceived;

                // Create FriendRequestModels.
                ReceivedRequestModels.Add(friendRequestBuilder.Build(entry, idSearchedPlayerDaoEntry.SearchedPlayerInfo, friendRelation));
            }
            ReceivedRequestModelCondition = FriendRequestModelCondition.Available;
        }

        private void GetReceivedRequestsPlayerDataSwallowCallback()
        {
            ReceivedRequestModelCondition = FriendRequestModelCondition.Swallowed;
        }

        public void GetSentRequests(int page = 1)
        {
            CurrentPageOfSentRequests = page;
            // Resets the count to -1 while loading, the same "unknown" value the constructor sets.
            SentRequestCount = -1;
            userSentRequestDaoEntries = new List<FriendRequestDaoEntry>();
            SentRequestModels = new List<FriendRequestModel>();
            
            TransactionManager.EnqueueAndExec(new SakashoGetSentRequests(page, MaxIpp, GetSentRequestsCallback, null));
            SentRequestModelCondition = FriendRequestModelCondition.Waiting;
        }

        private void GetSentRequestsCallback(int count, int previousPage, int currentPage, int nextPage, FriendRequestDao friendRequestDao)
        {
            userSentRequestDaoEntries = friendRequestDao.Entries<FriendRequestDaoEntry>();
            SentRequestCount = count;

            if (SentRequestCount == 0)
            {
                SentRequestModelCondition = FriendRequestModelCondition.NoRequests;
                return;
            }

            // Same page arithmetic as received requests, for example 30 sent requests gives
            // exactly 1 page.
            MaxPageOfSentRequests = (SentRequestCount - 1 )/MaxIpp + 1;

            // An empty page with a nonzero total means the page is past the end, so the previous
            // page is requested.
            if (userSentRequestDaoEntries.Count == 0)
            {
                GetSentRequestsPreviousPage();
                return;
            }

            var idList = new List<int>();
            foreach (var entry in userSentRequestDaoEntries)
            {
                idList.Add((int)entry.ID);
            }
            GetSentRequestsPlayerData(idList.ToArray());
        }

        private void GetSentRequestsPreviousPage()
        {
            // Page 1 cannot step back, so the error is logged and SentRequestModelCondition
            // remains Waiting.
            if (CurrentPageOfSentRequests <= 1)
            {
                Debug.LogError("Could not get the first page of the SentRequests!");
                return;
            }

            CurrentPageOfSentRequests -= 1;
            GetSentRequests(CurrentPageOfSentRequests);
        }

        private void GetSentRequestsPlayerData(int[] ids)
        {
            var queryElement = new[] { "UserData" };
            TransactionManager.EnqueueAndExec(new SakashoGetFriendDataByID(ids, queryElement, GetSentRequestsPlayerDataCallback, GetSentRequestsPlayerDataSwallowCallback));
        }

        /// <summary>
        /// Builds sent-request models in the page's order; entries without player data are logged
        /// and skipped.
        /// </summary>
        private void GetSentRequestsPlayerDataCallback(IDSearchedPlayerDao friendRequestPlayerDataDao)
        {
            var friendRequestBuilder = new FriendRequestBuilder();

            foreach (var entry in userSentRequestDaoEntries)
            {
                var playerID = entry.ID;
                var idSearchedPlayerDaoEntry = friendRequestPlayerDataDao.GetEntry(playerID.ToString()) as IDSearchedPlayerDaoEntry;
                if (idSearchedPlayerDaoEntry == null)
                {
                    Debug.LogError(String.Format("Could not get PlayerData of the FriendRequest ID:{0}.", playerID));
                    SentRequestModelCondition = FriendRequestModelCondition.Swallowed;
                    continue;
                }
                
                const FriendRelation friendRelation = FriendRelation.RequestSent;

                // Create FriendRequestModels.
                SentRequestModels.Add(friendRequestBuilder.Build(entry, idSearchedPlayerDaoEntry.SearchedPlayerInfo, friendRelation));
            }
            SentRequestModelCondition = FriendRequestModelCondition.Available;
        }

        private void GetSentRequestsPlayerDataSwallowCallback()
        {
            SentRequestModelCondition = FriendRequestModelCondition.Swallowed;
        }

        /// <summary>
        /// Only resets the condition to Initialized; the stored models and count are kept as they
        /// are.
        /// </summary>
        public void RefreshSentRequestsOnNextOpen()
        {
            SentRequestModelCondition = FriendRequestModelCondition.Initialized;
        }

        /// <summary>
        /// Refreshes only SentRequestCount, without touching the sent-request page or its
        /// condition, so the capacity checks can use a current number.
        /// </summary>
        public void GetSentRequestsCount()
        {
            TransactionManager.EnqueueAndExec(new SakashoGetSentRequestsCount(GetSentRequestsCountCallback));
        }

        private void GetSentRequestsCountCallback(int count)
        {
            SentRequestCount = count;
        }

        /// <summary>
        /// Clears any earlier result first, so a parse failure leaves the condition Initialized and
        /// the model null.
        /// </summary>
        public void SearchPlayerDataByID()
        {
            IDSearchedPlayerCondition = SearchedPlayerCondition.Initialized;
            IDSearchedPlayerModel = null;

            // Reads InputPlayerIDString, which the caller must set first; a value that is null or
            // not numeric yields InvalidPlayerID.
            var searchedPlayerID = GetInputPlayerIDAsInt();
            if (searchedPlayerID == InvalidPlayerID)
            {
                Debug.LogError("SearchedPlayerID is invalid! " + searchedPlayerID);
                return;
            }

            var ids = new[] { searchedPlayerID };
            var queryElement = new[] { "UserData" };
            TransactionManager.EnqueueAndExec(new SakashoGetFriendDataByID(ids, queryElement, SearchPlayerDataByIDCallback, SearchPlayerDataByIDSwallowCallback));
            IDSearchedPlayerCondition = SearchedPlayerCondition.Waiting;
        }

        private void SearchPlayerDataByIDCallback(IDSearchedPlayerDao searchedPlayerDataDao)
        {
            // Only the first entry is used, since the request asked for a single ID.
            var daoEntries = searchedPlayerDataDao.Entries<IDSearchedPlayerDaoEntry>();

            IDSearchedPlayerDaoEntry daoEntry = null;
            if (daoEntries.Count > 0)
            {
                daoEntry = daoEntries[0];
            }
            else
            {
                Debug.LogError("No entries in the SearchePlayerDataDao");
                IDSearchedPlayerCondition = SearchedPlayerCondition.Swallowd;
                return;
            }

            // A dummy player record is reported as ErrorInvalidUserData rather than being built
            // into a model.
            if (daoEntry.SearchedPlayerInfo.IsDummy)
            {
                IDSearchedPlayerCondition = SearchedPlayerCondition.ErrorInvalidUserData;
                return;
            }

            // The relation is always Unrelated here, even when the found player is already a
            // friend.
            const FriendRelation friendRelation = FriendRelation.Unrelated;
            var builder = new SearchedPlayerBuilder();
            IDSearchedPlayerModel = builder.BuildBySearchedPlayerInfo(daoEntry.ID, daoEntry.SearchedPlayerInfo, daoEntry.UpdatedAt, friendRelation);

            IDSearchedPlayerCondition = SearchedPlayerCondition.Available;
        }

        private void SearchPlayerDataByIDSwallowCallback()
        {
            IDSearchedPlayerCondition = SearchedPlayerCondition.Swallowd;
        }

        /// <summary>
        /// Searches by character rarity, ordered by ActivityDesc, and fetches one page of 10
        /// players.
        /// </summary>
        public void AutoSearchForPlayer(bool ignoreRarity = false)
        {
            var charaRarity = (int) userModel.CharacterRarity;

            SakashoPlayerCriteria criteria= null;
            if (ignoreRarity)
            {
                // From rarity 1 with no upper bound (null), so every rarity from 1 upward matches.
                criteria = SakashoPlayerCriteria.NewCriteriaFromTo("character_rarity", 1, null);
            }
            else
            {
                // A window of one step around the player's own rarity, for example rarity 3
                // searches 2 through 4.
                criteria = SakashoPlayerCriteria.NewCriteriaFromTo("character_rarity", charaRarity-1, charaRarity+1);
            }
            
            var queryElement = new[] { "UserData" };
            const SakashoPlayerData.SearchOrder searchOrder = SakashoPlayerData.SearchOrder.ActivityDesc;
            const int startPage = 1;
            const int perPage = 10;
            TransactionManager.EnqueueAndExec(new SakashoSearchForPlayer(criteria, queryElement, searchOrder, startPage, perPage, AutoSearchForPlayerCallback));
            AutoSearchForPlayerCondition = AutoSearchForPlayerCondition.Waiting;
        }

        private void AutoSearchForPlayerCallback(SearchedPlayerDao searchedPlayerDao, int previousPage, int currentPage, int nextPage)
        {
            searchedPlayerDaoEntries = searchedPlayerDao.Entries<SearchedPlayerDaoEntry>();
            SetupAutoSearchedPlayerModels();
        }

        /// <summary>
        /// Rebuilds AutoSearchedPlayerModels from scratch, skipping the logged-in player, so a page
        /// of 10 results can yield 9 models.
        /// </summary>
        private void SetupAutoSearchedPlayerModels()
        {
            var registerdUserID = (uint) SakashoLoginSetting.PlayerId;
            AutoSearchedPlayerModels = new List<SearchedPlayerModel>();
            var builder = new SearchedPlayerBuilder();
            foreach (var daoEntry in searchedPlayerDaoEntries)
            {
                if (daoEntry.ID == registerdUserID)
                {
                    continue;
                }

                // Relation comes from the search result's IsFriend flag, unlike the ID search,
                // which always uses Unrelated.
                var friendRelation = daoEntry.IsFriend ? FriendRelation.Friend : FriendRelation.Unrelated;
                AutoSearchedPlayerModels.Add(builder.BuildBySearchedPlayerInfo(daoEntry.ID, daoEntry.SearchedPlayerInfo, daoEntry.UpdatedAt, friendRelation));
            }

            AutoSearchForPlayerCondition = AutoSearchForPlayerCondition.Available;
        }

        /// <summary>
        /// Removes the model with the given ID after a request has been sent to that player, so it
        /// no longer appears in the list.
        /// </summary>
        public void RemoveLastSentIDFromAutoSearchedModels(uint id)
        {
            if (AutoSearchedPlayerModels == null)
            {
                return;
            }

            // Removes only the first match and stops there.
            for (var i = 0; i < AutoSearchedPlayerModels.Count; i++)
            {
                if (AutoSearchedPlayerModels[i].ID == id)
                {
                    AutoSearchedPlayerModels.RemoveAt(i);
                    break;
                }
            }

            // An emptied list resets the condition to Initialized, the state the constructor
            // starts from.
            if (AutoSearchedPlayerModels.Count == 0)
            {
                AutoSearchForPlayerCondition = AutoSearchForPlayerCondition.Initialized;
            }
        }

        public void SendFriendRequest(uint id)
        {
            // Execute transaction only when both conditions hold.
            //[1st condition]
            // a)A current number of friends < FriendsLimitBasedOnRank
            //[2nd condition]
            // b)A current number of friends + A number of sent requests < FriendsLimitBasedOnRank

            // Show an error dialog when the 1st or 2nd condition is violated.
            if (FriendCount >= FriendsLimitBasedOnRank)
            {
                SendFriendRequestCondition = SendFriendRequestCondition.ErrorFriendListFull;
                return;
            }
            // Worked case: with a limit of 50, 45 friends and 5 sent requests, 45+5=50 fails here
            // with ErrorNotEnoughCapacity, while 50 friends would already fail the first check
            // with ErrorFriendListFull.
            if ((FriendCount + SentRequestCount) >= FriendsLimitBasedOnRank)
            {
                SendFriendRequestCondition = SendFriendRequestCondition.ErrorNotEnoughCapacity;
                return;
            }

            TransactionManager.EnqueueAndExec(new SakashoSendFriendRequest((int)id, SendFriendRequestCallback, SendFriendRequestSwallowCallback));
            SendFriendRequestCondition = SendFriendRequestCondition.Waiting;
        }

        /// <summary>
        /// The server's returned count replaces SentRequestCount, so later capacity checks use the
        /// updated number.
        /// </summary>
        private void SendFriendRequestCallback(int friendRequestCount)
        {
            SendFriendRequestCondition = SendFriendRequestCondition.Available;
            SentRequestCount = friendRequestCount;
        }

        private void SendFriendRequestSwallowCallback(SakashoErrorId errorID)
        {
            // AlreadyFriend gets its own condition; every other error maps to Swallowed.
            switch (errorID)
            {
                case SakashoErrorId.AlreadyFriend:
                    SendFriendRequestCondition = SendFriendRequestCondition.ErrorAlreadyBecomeFriend;
                    break;
                default:
                    SendFriendRequestCondition = SendFriendRequestCondition.Swallowed;
                    break;
            }
        }

        public void RefuseFriendRequest(uint id)
        {
            TransactionManager.EnqueueAndExec(new SakashoRefuseFriendRequest((int)id, RefuseFriendRequestCallback, RefuseFriendRequestSwallowCallback));
            RefuseFriendRequestCondition = RefuseFriendRequestCondition.Waiting;
        }

        private void RefuseFriendRequestCallback(int friendRequestCount)
        {
            RefuseFriendRequestCondition = RefuseFriendRequestCondition.Available;
            // Goes through the ReceivedRequestCount setter, so a changed count is republished to
            // the heap.
            ReceivedRequestCount = friendRequestCount;
        }

        private void RefuseFriendRequestSwallowCallback()
        {
            RefuseFriendRequestCondition = RefuseFriendRequestCondition.Swallowed;
        }

        /// <summary>
        /// Refuses every request on the currently loaded received-request page in one transaction.
        /// </summary>
        public void RefuseFriendRequestsInPage()
        {
            RefuseFriendRequestsInPageCondition = RefuseFriendRequestsInPageCondition.Waiting;

            var idList = new List<int>();
            // GetReceivedRequests must have run first, because it creates this list; before that
            // the field is null.
            foreach (var entry in userReceivedRequestDaoEntries)
            {
                idList.Add((int)entry.ID);
            }

            // On success, the returned count is stored and republished through the
            // ReceivedRequestCount setter.
            SakashoRefuseFriendsRequestCallback refuseFriendRequestsInPageCallback = friendRequestCount =>
            {
                ReceivedRequestCount = friendRequestCount;
                RefuseFriendRequestsInPageCondition = RefuseFriendRequestsInPageCondition.Available;
            };

            SakashoRefuseFriendsRequestSwallowCallback refuseFriendRequestsInPageSwallowCallback = () =>
            {
                RefuseFriendRequestsInPageCondition = RefuseFriendRequestsInPageCondition.Available;
            };

            TransactionManager.EnqueueAndExec(new SakashoRefuseFriendsRequest(idList.ToArray(), refuseFriendRequestsInPageCallback, refuseFriendRequestsInPageSwallowCallback));
        }

        public void AcceptFriendRequest(uint id)
        {
            // Execute transaction only when both conditions hold.
            //[1st condition]
            // a)A current number of friends < FriendsLimitBasedOnRank
            //[2nd condition]
            // b)A current number of friends + A number of sent requests < FriendsLimitBasedOnRank

            // Show an error dialog when the 1st or 2nd condition is violated.
            if (FriendCount >= FriendsLimitBasedOnRank)
            {
                AcceptFriendRequestCondition = AcceptFriendRequestCondition.ErrorFriendListFull;
                return;
            }
            // Uses the same capacity rule as SendFriendRequest, counting sent requests against the
            // limit.
            if ((FriendCount + SentRequestCount) >= FriendsLimitBasedOnRank)
            {
                AcceptFriendRequestCondition = AcceptFriendRequestCondition.ErrorNotEnoughCapacity;
                return;
            }
            
            TransactionManager.EnqueueAndExec(new SakashoAcceptFriendRequest((int)id, AcceptFriendRequestCallback, AcceptFriendRequestSwallowCallback));
            AcceptFriendRequestCondition = AcceptFriendRequestCondition.Waiting;
        }

        /// <summary>
        /// Updates both counts at once: FriendCount flows into UserModel, and ReceivedRequestCount
        /// is republished to the heap.
        /// </summary>
        private void AcceptFriendRequestCallback(int friendCount, int friendRequestCount)
        {
            AcceptFriendRequestCondition = AcceptFriendRequestCondition.Available;
            FriendCount = friendCount;
            ReceivedRequestCount = friendRequestCount;
        }

        private void AcceptFriendRequestSwallowCallback()
        {
            AcceptFriendRequestCondition = AcceptFriendRequestCondition.Swallowed;
        }

        public void DeleteFriend(uint id)
        {
            TransactionManager.EnqueueAndExec(new SakashoDeleteFriend((int)id, DeleteFriendCallback, DeleteFriendSwallowCallback));
            DeleteFriendCondition = DeleteFriendCondition.Waiting;
        }

        private void DeleteFriendCallback(int friendCount)
        {
            DeleteFriendCondition = DeleteFriendCondition.Available;
            // The new total passes through the FriendCount setter and so updates
            // UserModel.FriendNumber; FriendModels is left as it is.
            FriendCount = friendCount;
        }

        private void DeleteFriendSwallowCallback()
        {
            DeleteFriendCondition = DeleteFriendCondition.Swallowed;
        }

        public void DeleteFriendRequest(uint id)
        {
            TransactionManager.EnqueueAndExec(new SakashoDeleteFriendRequest((int)id, DeleteFriendRequestCallback, DeleteFriendRequestSwallowCallback));
            DeleteFriendRequestCondition = DeleteFriendRequestCondition.Waiting;
        }

        private void DeleteFriendRequestCallback(int friendRequestCount)
        {
            DeleteFriendRequestCondition = DeleteFriendRequestCondition.Available;
            // The returned count is stored as SentRequestCount, so this operation deals with
            // requests the player has sent.
            SentRequestCount = friendRequestCount;
        }

        private void DeleteFriendRequestSwallowCallback()
        {
            DeleteFriendRequestCondition = DeleteFriendRequestCondition.Swallowed;
        }

        /// <summary>
        /// InviteCode is set to string.Empty until the callback arrives, which keeps
        /// HasRetrievedInviteCode false.
        /// </summary>
        public void GetInviteCode()
        {
            TransactionManager.EnqueueAndExec(new SakashoGetInviteCode(GetInviteCodeCallback));
            InviteCode = string.Empty;
        }

        /// <summary>
        /// Stores the code and how many times it has been used; the maxInviteCount argument is not
        /// kept.
        /// </summary>
        private void GetInviteCodeCallback(string inviteCode, int usedCount, int maxInviteCount)
        {
            InviteCode = inviteCode;
            InviteCodeUsedCount = usedCount;
        }

        private int GetInputPlayerIDAsInt()
        {
            int searchedPlayerID;
            // TryParse accepts an optional sign and surrounding whitespace, so " -5 " parses to -5
            // and is sent as an ID.
            if (Int32.TryParse(InputPlayerIDString, out searchedPlayerID))
            {
                return searchedPlayerID;
            }
            else
            {
                Debug.LogError("SearchedPlayerIDString is in the wrong format.");
                return InvalidPlayerID;
            }
        }
    }
}
