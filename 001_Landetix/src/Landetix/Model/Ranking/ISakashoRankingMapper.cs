using Landetix.Dao.MasterData;

namespace Landetix.Model.Ranking
{
    /// <summary>
    /// OpenedAt is nullable, so a mapping may carry no openAt value for Sakasho.
    /// </summary>
    public interface ISakashoRankingMapper
    {
        /// <summary>
        /// RankingKey coressponds to Sakasho rankingKey param.
        /// </summary>
        string RankingKey { get; }

        /// <summary>
        /// OpenedAt coressponds to Sakasho openAt param.
        /// </summary>
        long? OpenedAt { get; }

        /// <summary>
        /// Mode coressponds to Sakasho mode param.
        /// </summary>
        RankingModeType Mode { get; }

    }
}
