/*
 * Holds one friend's entry in the challenge war field ranking: the user ID, the score, and the
 * user data and update time taken from the player record.
 */
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.PlayerData;
using UnityEngine;

namespace Landetix.GameComponent.ChallengeWarField.Model
{
    /// <summary>
    /// 挑戦戦場のフレンドモデル
    /// </summary>
    public class ChallengeWarFieldFriendModel
    {
        /// <summary>
        /// ユーザID
        /// </summary>
        public uint ID { get; private set; }
        
        /// <summary>
        /// スコア
        /// </summary>
        public int Score { get; private set; }

        /// <summary>
        /// 最終プレイ時間
        /// </summary>
        public long LastPlayDate { get; private set; }
        
        /// <summary>
        /// ユーザ情報
        /// </summary>
        public UserDataEntry User { get; set; }

        /// <summary>
        /// 挑戦戦場フレンド情報の作成
        /// </summary>
        /// <param name='userID'>
        /// User ID.
        /// </param>
        /// <param name='playerDaoEntry'>
        /// Player dao entry.
        /// </param>
        /// <param name='score'>
        /// Score.
        /// </param>
        public ChallengeWarFieldFriendModel(uint userID, PlayerDaoEntry playerDaoEntry, int score)
        {
            this.ID = userID;
            this.User = playerDaoEntry.User;
            // A missing User is only logged, with the ID, the player entry and this model, and
            // construction carries on with a null User.
            if (this.User == null)
            {
                Debug.LogError("Invalid friend. Friend doesn't have UserData. UserID:" + userID);
                Debug.LogError(string.Format("PlayerDataDao:{0}", playerDaoEntry.ToString()));
                // ToString runs here before Score and LastPlayDate are set, so both print as 0 in
                // this log.
                Debug.LogError(string.Format("ChallengeWarFieldFriendModel:{0}", this.ToString()));
            }
            this.Score = score;
            // LastPlayDate is taken from the player entry's UpdatedAt.
            this.LastPlayDate = playerDaoEntry.UpdatedAt;
        }

        /// <summary>
        /// Printメソッド
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            // A null User prints as an empty string, so logging a friend without user data does
            // not throw.
            return string.Format("[ChallengeWarFieldFriendModel: ID={0}, User={1}, Score={2}, LastPlayDate={3}]", this.ID, this.User == null ? string.Empty : this.User.ToString(), this.Score.ToString(), this.LastPlayDate.ToString());
        }
    }
}
