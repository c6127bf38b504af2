/*
 * Friend window screens numbered implicitly: Top is 0 and the default, and InviteCodePost is 10.
 */
namespace Landetix.GameComponent.Friend
{
    public enum FriendWindowState
    {
        Top,
        Delete,
        ReceivedRequests,
        RequestApproval,
        SentRequests,
        DeleteRequest,
        SearchByID,
        SearchAuto,
        SendRequest,
        InviteCodePortal,
        InviteCodePost,
    }
}
