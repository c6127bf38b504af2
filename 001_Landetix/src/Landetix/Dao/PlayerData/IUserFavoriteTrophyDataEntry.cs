namespace Landetix.Dao.PlayerData
{
    /// <summary>
    /// TrophyID is nullable, so a slot can exist with no trophy set.
    /// </summary>
    public interface IUserFavoriteTrophyDataEntry
    {
        /// <summary>
        /// スロットID
        /// </summary>
        byte SlotID { get; }

        /// <summary>
        /// トロフィーID
        /// </summary>
        uint? TrophyID { get; }
    }
}
