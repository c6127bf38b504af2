/*
 * Describes which server-side ranking a Challenge War Field uses: a key, a ranking mode, and the
 * ranking's open time in thousandths of a second.
 */
using System;
using Landetix.Dao.MasterData;
using Landetix.Model.Ranking;

namespace Landetix.GameComponent.ChallengeWarField.Model.Ranking
{
    /// <summary>
    /// チャレンジウォーフィールドランキング設定情報と，さかしょランキングの対応情報取得クラス
    /// </summary>
    public class ChallengeWarFieldSakashoRankingMapper : ISakashoRankingMapper
    {
        public ChallengeWarFieldSakashoRankingMapper(IChallengeWarFieldData challengeWarFieldData)
        {
            // Built from the field entry: an ID of 42 gives key "42", the mode is always Accuracy,
            // and an OpenedAt of 1000 seconds becomes 1000000.
            RankingKey = challengeWarFieldData.ID.ToString();
            Mode = RankingModeType.Accuracy;
            OpenedAt = challengeWarFieldData.OpenedAt * 1000L;
        }

        /// <summary>
        /// 任意のランキングインスタンス
        /// </summary>
        public ChallengeWarFieldSakashoRankingMapper(String rankingKey, RankingModeType mode, Nullable<long> openedAt)
        {
            this.RankingKey = rankingKey;
            this.Mode = mode;
            // openedAt may be null here, unlike with the entry-based constructor, which always
            // sets a value.
            this.OpenedAt = openedAt;
        }

        /// <summary>
        /// ランキングキー
        /// </summary>
        public String RankingKey { get; set; }

        /// <summary>
        /// ランキングモード
        /// </summary>
        public RankingModeType Mode { get; set; }

        /// <summary>
        /// ランキング自体の公開時間
        /// </summary>
        public Nullable<long> OpenedAt { get; set; }

        public override string ToString ()
        {
            return string.Format ("[ChallengeWarFieldSakashoRankingMapper: RankingKey={0}, Mode={1}, OpenedAt={2}]", RankingKey, Mode, OpenedAt);
        }

    }
}
