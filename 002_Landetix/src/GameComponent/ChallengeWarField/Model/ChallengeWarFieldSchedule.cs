using System;
using Landetix.Dao.MasterData;

namespace Landetix.GameComponent.ChallengeWarField.Model
{
    /// <summary>
    /// 挑戦戦場スケジュール
    /// </summary>
    public class ChallengeWarFieldSchedule
    {
        /// <summary>
        /// 挑戦戦場スケジュールの作成
        /// </summary>
        /// <param name='challengeWarFieldData'>
        /// Challenge war field data.
        /// </param>
        public ChallengeWarFieldSchedule(IChallengeWarFieldData challengeWarFieldData) : this(challengeWarFieldData.OpenedAt, challengeWarFieldData.ClosedAt)
        {
        }

        /// <summary>
        /// 挑戦戦場スケジュールの作成
        /// </summary>
        /// <param name='openedAt'>
        /// Opened at.
        /// </param>
        /// <param name='closedAt'>
        /// Closed at.
        /// </param>
        public ChallengeWarFieldSchedule(long openedAt, long closedAt)
        {
            // Both bounds are read as Unix time and converted to local time, so shown dates depend
            // on the device time zone.
            this.OpenDate = DateUtil.UnixTimeToLocalDateTime(openedAt);
            this.CloseDate = DateUtil.UnixTimeToLocalDateTime(closedAt);
        }

        /// <summary>
        /// イベント開始日付を受け取ります
        /// </summary>
        /// <value>The open date.</value>
        public DateTime OpenDate { get; private set; }

        /// <summary>
        /// イベント終了日付を受け取ります
        /// </summary>
        /// <value>The close date.</value>
        public DateTime CloseDate { get; private set; }
    }
}
