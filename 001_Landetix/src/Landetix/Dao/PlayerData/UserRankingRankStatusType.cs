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
        // Statuses after the rank was checked against the closed ranking.
        ValidConfirmed = 4,
        NoRecordConfirmed = 5,
        InvalidConfirmed = 6,
        // The same statuses under the names other callers give them.
        VALID = Valid,
        NORMAL = Valid,
        RANKED = Valid,
        LOST = Lost,
        FORCE_LOSE = Lost,
    }
}
