namespace Landetix.GameComponent.Pvp.Model
{
	public interface IPvpBattleLog
	{
        /// <summary>
        /// 対戦相手のplayer_id.
        /// </summary>
        int OpponentPlayerID
        {
            get;
        }

        /// <summary>
        /// 変動pt.
        /// </summary>
        int? RatingDiff
        {
            // This is nullable, so it may have no value when there was no rating change to record.
            get;
        }

        /// <summary>
        /// 戦闘結果.
        /// </summary>
        PvpBattleResultType Result
        {
            get;
        }

        /// <summary>
        /// 最大max_pt超えているかどうか.
        /// </summary>
        bool ExceededDispMaximumRating
        {
            // When this is true, the displayed rating is over its display maximum.
            get;
        }

        /// <summary>
        /// 戦闘開始時間.
        /// (unixタイム)
        /// </summary>
        long CreatedAt
        {
            // Holds the battle start time as a Unix timestamp.
            get;
        }
	}
}
