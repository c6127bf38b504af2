using Landetix.Dao.PlayerData;
using Landetix.GameComponent.ChallengeWarField.Model.Ranking;
using UnityEngine;

namespace Landetix.GameComponent.ChallengeWarField.Model
{
    /// <summary>
    /// ポイント精算結果データ
    /// </summary>
    public class ChallengeWarFieldPointResultData
    {
        private int baseScore;

        private int bonusScore;

        private int currentHighScore;
        
        private int scoreUpperLimit;

        private UserWarFieldChainScoreDataEntry chainScoreData;

        /// <summary>
        /// ポイント精算結果データの作成
        /// </summary>
        /// <param name='userRankingScore'>
        /// User ranking score.
        /// </param>
        /// <param name='chainScoreData'>
        /// Chain score data.
        /// </param>
        public ChallengeWarFieldPointResultData(UserChallengeWarFieldRankingScore userRankingScore, UserWarFieldChainScoreDataEntry chainScoreData)
        {
            // The stored high score is truncated from double to int for comparison with the total.
            this.currentHighScore = (int)userRankingScore.GetDouble();
            this.chainScoreData = chainScoreData;
            this.baseScore = (int) chainScoreData.Score;
            this.bonusScore = 0;
            this.scoreUpperLimit = PointResultConst.MaxScore;
        }
        
        /// <summary>
        /// Gets or sets the base score.
        /// </summary>
        /// <value>The base score.</value>
        public int BaseScore
        {
            get
            {
                // Getters clamp at MaxScore, but the raw fields are kept unclamped so totals are
                // summed before the cap.
                return Mathf.Min(this.baseScore, PointResultConst.MaxScore);
            }

            set
            {
                this.baseScore = value;
            }
        }

        /// <summary>
        /// Gets or sets the bonus score.
        /// </summary>
        /// <value>The bonus score.</value>
        public int BonusScore
        {
            get
            {
                return Mathf.Min(this.bonusScore, PointResultConst.MaxScore);
            }
            
            set
            {
                this.bonusScore = value;
            }
        }
        
        /// <summary>
        /// 合計スコアの取得
        /// </summary>
        /// <returns>合計したスコア</returns>
        public int GetTotalScore() 
        {
            // Base and bonus are added as int before clamping, so a sum past int.MaxValue wraps
            // negative and is not caught by the clamp.
            return Mathf.Min(this.baseScore + this.bonusScore, PointResultConst.MaxScore);
        }
        
        /// <summary>
        /// ハイスコアの更新か
        /// </summary>
        /// <returns>it update high score.</returns>
        public bool IsUpdateHighScore()
        {
            return this.GetTotalScore() > this.currentHighScore;
        }
        
        /// <summary>
        /// リミットオーバーか
        /// </summary>
        /// <returns>it over limit score.</returns>
        public bool IsOverScoreUpperLimit()
        {
            // Reaching the limit exactly counts as over, because the comparison uses >=.
            return this.GetTotalScore() >= this.scoreUpperLimit;
        }
        
        /// <summary>
        /// チェインスコアの更新
        /// </summary>
        public void UpdateChainScoreData()
        {
            if(this.IsOverScoreUpperLimit()) 
            {
                // At or over the limit the chain score resets to 0 instead of carrying the capped
                // total forward.
                this.chainScoreData.Score = 0;
            } 
            else 
            {
                // Below the limit the total is never negative for non-negative inputs, so the uint
                // cast keeps the value.
                this.chainScoreData.Score = (uint)this.GetTotalScore();
            }
        }

        /// <summary>
        /// Sets the score upper limit.
        /// </summary>        
        /// <param name='scoreUpperLimit'>
        /// Score upper limit.
        /// </param>
        public void setScoreUpperLimit(int scoreUpperLimit) 
        {
            // Lets the cap used by IsOverScoreUpperLimit differ from MaxScore; the getters still
            // clamp at MaxScore.
            this.scoreUpperLimit = scoreUpperLimit;
        }
    }
}
