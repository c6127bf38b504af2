namespace Landetix.Dao.PlayerData
{
    /// <summary>
    /// Values start at 1, so zero is not a defined rank status.
    /// </summary>
    public enum UserRankingRankStatusType
    {
        Valid = 1,
        NoRecord = 2,
        Lost = 3,
    }
}
