// The states of FriendAgent's requests, one enum a request.
namespace Landetix.GameComponent.Friend
{
    /// <summary>
    /// Each enum here starts with Initialized, so a field left at its default value 0 reads
    /// Initialized; Waiting and Available follow in the same order in every enum.
    /// </summary>
    public enum FriendModelCondition
    {
        Initialized,
        Waiting,
        Available,
        NoFriends,
        Swallowed,
    }

    public enum FriendRequestModelCondition
    {
        Initialized,
        Waiting,
        Available,
        NoRequests,
        Swallowed,
    }

    public enum SearchedPlayerCondition
    {
        Initialized,
        Waiting,
        Available,
        Swallowd,
        ErrorInvalidUserData,
    }

    /// <summary>
    /// Three error values stand between Available and Swallowed, so a caller can tell those cases
    /// apart.
    /// </summary>
    public enum SendFriendRequestCondition
    {
        Initialized,
        Waiting,
        Available,
        ErrorFriendListFull,
        ErrorNotEnoughCapacity,
        ErrorAlreadyBecomeFriend,
        Swallowed,
    }

    public enum RefuseFriendRequestCondition
    {
        Initialized,
        Waiting,
        Available,
        Swallowed,
    }

    /// <summary>
    /// Has only the three common values and no Swallowed.
    /// </summary>
    public enum RefuseFriendRequestsInPageCondition
    {
        Initialized,
        Waiting,
        Available,
    }

    /// <summary>
    /// Shares two of SendFriendRequestCondition's error values, but not ErrorAlreadyBecomeFriend.
    /// </summary>
    public enum AcceptFriendRequestCondition
    {
        Initialized,
        Waiting,
        Available,
        ErrorFriendListFull,
        ErrorNotEnoughCapacity,
        Swallowed,
    }

    public enum DeleteFriendCondition
    {
        Initialized,
        Waiting,
        Available,
        Swallowed,
    }

    public enum DeleteFriendRequestCondition
    {
        Initialized,
        Waiting,
        Available,
        Swallowed,
    }

    public enum SendFriendMessageCondition
    {
    }

    public enum AutoSearchForPlayerCondition
    {
        Initialized,
        Waiting,
        Available,
        Swallowed,
    }
}
