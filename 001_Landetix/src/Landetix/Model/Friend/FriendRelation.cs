namespace Landetix.Model.Friend
{
    /// <summary>
    /// FriendCellModelや、TopFriendCellで対象となっているPlayerとの関係を表します.
    /// </summary>
    public enum FriendRelation
    {
        /// <summary>
        /// Friend is zero, so an unset relation reads as Friend, not Unknown.
        /// </summary>
        Friend = 0, // 対象はFriendである.
        RequestSent = 1, // 対象には申請済みである.
        RequestReceived = 2, // 対象から申請が来ている.
        Unrelated = 3, // 対象は無関係である.

        Unknown = 4, // 関係を追加及び更新されていない.
    }
}
