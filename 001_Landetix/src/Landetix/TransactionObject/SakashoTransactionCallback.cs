/*
 * Callback delegate types for Sakasho requests, grouped by region: transitions, present box, login
 * bonus, Facebook and Twitter linkage, arena, ranking, achievements, friend requests, friends,
 * notifications and invite codes. Many result callbacks have a Swallow counterpart, and most of
 * those take no parameters. Paged results pass previousPage, currentPage and nextPage after the
 * payload. The sent-request, received-request and friend-list callbacks differ: they take a total
 * count first and the dao last.
 */
using System.Collections;
using System.Collections.Generic;

using Landetix.Dao.MutableDao;
using Landetix.Dao.ImmutableDao;

namespace Landetix.TransactionObject
{ 
	#region about transitions

	/// <summary>
	/// Receives the created player's ID as an int, while the Facebook and Twitter Swallow callbacks
	/// receive player IDs as uint.
	/// </summary>
	public delegate void SakashoCreatePlayerCallback (int playerId);
	public delegate void SakashoCreatePlayerFromFacebookTokenCallback ();
	public delegate void SakashoCreatePlayerFromTwitterCallback ();

	/// <summary>
	/// Receives the loaded PlayerDao, while its Swallow variant below takes nothing.
	/// </summary>
	public delegate void SakashoGetPlayerDataCallback (PlayerDao PlayeDao);
	public delegate void SakashoGetPlayerDataSwallowCallback ();

	/// <summary>
	/// Results arrive as a non-generic IList, so handlers must cast each element themselves.
	/// </summary>
	public delegate void SakashoGetAnyPlayerDataCallback (IList resultList);
	public delegate void SakashoGetAnyPlayerDataSwallowCallback ();

	public delegate void SakashoValidateCallback ();
	public delegate void SakashoValidateSwallowCallback ();

	/// <summary>
	/// The get callback receives a MessageQueueDao, while the send callback below takes no
	/// parameters.
	/// </summary>
	public delegate void SakashoGetMessageQueuesCallback (MessageQueueDao messageQueueDao);
    public delegate void SakashoSendMessageQueuesCallback ();

    #endregion

    #region about present box

    public delegate void SakashoGetInventoryRecordsCallback (UserPresentBox inventory);

    /// <summary>
    /// The three page numbers follow the payload in the order previous, current, next.
    /// </summary>
    public delegate void SakashoGetInventoriesCallback (
        UserPresentBox userPresentBox, 
        int previousPage, 
        int currentPage, 
        int nextPage
    );

    #endregion

    #region about login bonus

    public delegate void SakashoGetLoginBonusesCallback (LoginBonusDao loginBonusDao);

    public delegate void SakashoGetLoginBonusStatusesCallback (
        UserLoginBonusStatus userLoignBonusStatus
    );

    public delegate void SakashoGetLoginBonusRecordCallback (
        LoginBonusEntry loginBonusEntry
    );

    #endregion

    #region about facebook
    public delegate void SakashoLinkWithFacebookCallback ();
    /// <summary>
    /// Unlike the success callback above, this Swallow variant receives a uint player ID.
    /// </summary>
    public delegate void SakashoLinkWithFacebookSwallowCallback (uint playerID);

    /// <summary>
    /// Reports the Facebook linkage status as a single bool.
    /// </summary>
    public delegate void SakashoGetFacebookLinkageStatusCallback (
        bool facebookLinkage
    );
    #endregion

    #region about SakashoArena
    /// <summary>
    /// Same layout as the inventory callback: the payload first, then the three page numbers.
    /// </summary>
    public delegate void SakashoSearchForRmcOpponentCallback (
        RmcSearchedOpponentData rmcSearchedOpponentDataDao,
        int previousPage,
        int currentPage,
        int nextPage
    );
    #endregion

    #region about ranking
    public delegate void SakashoGetRankingsCallback (
        SakashoRankingDao sakashoRankingDao
    );

    public delegate void SakashoGetRankingsSwallowCallback ();

    /// <summary>
    /// Both this callback and the top-ranks one receive a SakashoRankingRankDao, so a single
    /// handler method matches either delegate.
    /// </summary>
    public delegate void SakashoGetRanksAroundSelfCallback (
        SakashoRankingRankDao sakashoRankingRankDao
    );

    public delegate void SakashoGetRanksAroundSelfSwallowCallback ();

    public delegate void SakashoGetTopRanksCallback (SakashoRankingRankDao sakashoRankingRankDao);

    public delegate void SakashoGetTopRanksSwallowCallback ();
    #endregion

    #region about achievement

    /// <summary>
    /// All three achievement callbacks take a UserAchievementPrizeDao, so a single handler method
    /// can back each of them.
    /// </summary>
    public delegate void SakashoGetAchievementsCallback (
        UserAchievementPrizeDao userAchievementPrizeDao
    );

    public delegate void SakashoGetAchievementRecordsCallback (
        UserAchievementPrizeDao userAchievementPrizeDao
    );

    public delegate void SakashoClaimAchievementPrizesCallback (
        UserAchievementPrizeDao userAchievementDao
    );

    #endregion

    #region about friend request

    /// <summary>
    /// The total count comes first, then the three page numbers, then the dao; the
    /// received-requests and get-friends callbacks use the same order.
    /// </summary>
    public delegate void SakashoGetSentRequestsCallback (
        int count,
        int previousPage,
        int currentPage,
        int nextPage,
        FriendRequestDao friendRequestDao
    );

    public delegate void SakashoGetSentRequestsCountCallback (int count);

    public delegate void SakashoGetSentRequestsSwallowCallback ();

    public delegate void SakashoGetReceivedRequestsCallback (
        int count,
        int previousPage,
        int currentPage,
        int nextPage,
        FriendRequestDao friendRequestDao
    );

    public delegate void SakashoGetReceivedRequestsCountCallback (int count);

    public delegate void SakashoGetReceivedRequestsSwallowCallback ();

    /// <summary>
    /// The refuse, delete and send callbacks and the plural refuse callback each receive a single
    /// int friendRequestCount.
    /// </summary>
    public delegate void SakashoRefuseFriendRequestCallback (
        int friendRequestCount
    );

    public delegate void SakashoRefuseFriendRequestSwallowCallback ();

    public delegate void SakashoDeleteFriendRequestCallback (
        int friendRequestCount
    );

    public delegate void SakashoDeleteFriendRequestSwallowCallback ();

    public delegate void SakashoSendFriendRequestCallback (
        int friendRequestCount
    );

    /// <summary>
    /// This is the only Swallow variant that carries a SakashoErrorId, so its handler can tell
    /// error IDs apart.
    /// </summary>
    public delegate void SakashoSendFriendRequestSwallowCallback (
        SakashoErrorId errorID
    );

    public delegate void SakashoRefuseFriendsRequestCallback (
        int friendRequestCount
    );

    public delegate void SakashoRefuseFriendsRequestSwallowCallback ();
    #endregion

    #region about friend

    public delegate void SakashoGetFriendsCountCallback (int count);

    public delegate void SakashoGetFriendsCallback (
        int count,
        int previousPage,
        int currentPage,
        int nextPage,
        FriendDao userFriendDao
    );

	/// <summary>
	/// Takes the friend count and then the friend request count; both are int, so passing them in
	/// the wrong order still compiles.
	/// </summary>
	public delegate void SakashoAcceptFriendRequestCallback (
		int friendCount,
		int friendRequestCount
	);

	public delegate void SakashoAcceptFriendRequestSwallowCallback ();

	/// <summary>
	/// Deleting a friend passes only the friend count.
	/// </summary>
	public delegate void SakashoDeleteFriendCallback (int friendCount);

	public delegate void SakashoDeleteFriendSwallowCallback ();

	public delegate void SakashoGetFriendDataByIDCallback (IDSearchedPlayerDao idSearchedPlayerDao);

	public delegate void SakashoGetFriendDataByIDSwallowCallback ();

	/// <summary>
	/// The searched-player dao comes first, followed by the three page numbers.
	/// </summary>
	public delegate void SakashoSearchForPlayerCallback (
		SearchedPlayerDao searchedPlayerDao,
		int previousPage,
		int currentPage,
		int nextPage
	);

	public delegate void SakashoGetFriendsLimitCallback (int friendLimit);

	/// <summary>
	/// Unlike the getter above, the setter callback also receives an updatedAt long after the
	/// limit.
	/// </summary>
	public delegate void SakashoSetFriendsLimitCallback (int friendLimit, long updatedAt);
	#endregion

    #region about twitter

    public delegate void SakashoLinkWithTwitterCallback ();
    /// <summary>
    /// Both Twitter Swallow variants receive a uint player ID, as the Facebook one does.
    /// </summary>
    public delegate void SakashoLinkWithTwitterSwallowCallback (uint playerID);

    public delegate void SakashoUnlinkTwitterCallback ();
    public delegate void SakashoUnlinkTwitterSwallowCallback (uint playerID);

    public delegate void SakashoGetTwitterLinkageStatusCallback (
        bool twitterLinkage
    );

    #endregion

	#region about sakasho notification
	/// <summary>
	/// Notification entries arrive as a non-generic IList, followed by the three page numbers.
	/// </summary>
	public delegate void SakashoGetInformationCallback(
		IList jsonInformationList,
		int previousPage,
		int currentPage,
		int nextPage
	);
	#endregion


    #region about invite code
    /// <summary>
    /// Returns the code as a string, with its used count and its maximum invite count, both int.
    /// </summary>
    public delegate void SakashoGetInviteCodeCallback (
        string inviteCode,
        int usedCount,
        int maxInviteCount
    );

    /// <summary>
    /// Receives the owner's player ID as uint and the inventory IDs as a uint array.
    /// </summary>
    public delegate void SakashoUseInviteCodeCallback (
        uint ownerPlayerID,
        uint[] inventoryIDs
    );
    #endregion
}
