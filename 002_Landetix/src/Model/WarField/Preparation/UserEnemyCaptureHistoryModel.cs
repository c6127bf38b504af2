/*
 * Wraps one player capture history record for a war field enemy and reads and writes its success
 * and fail counters directly on that record. Changes land in the same entry object the builder
 * found or inserted in the player data store.
 */
using Landetix.Dao.PlayerData;

namespace Landetix.Model.WarField.Preparation
{
    public class UserEnemyCaptureHistoryModel
    {
        private UserEnemyCaptureHistoryDataEntry userEnemyCaptureHistoryDataEntry;
		
        public UserEnemyCaptureHistoryModel(UserEnemyCaptureHistoryDataEntry entry)
        {
            this.userEnemyCaptureHistoryDataEntry = entry;
        }
		
        public UserEnemyCaptureHistoryDataEntry UserEnemyCaptureHistoryDataEntry {
            get {
                return this.userEnemyCaptureHistoryDataEntry;
            }
        }
		
        public uint CaptureSuccessCount {
            get {
                return this.userEnemyCaptureHistoryDataEntry.CaptureSuccessCount;
            } 
            private set { 
                this.userEnemyCaptureHistoryDataEntry.CaptureSuccessCount = value;
            }
        }
		
        public uint CaptureFailCount {
            get {
                return this.userEnemyCaptureHistoryDataEntry.CaptureFailCount;
            } 
            private set {
                this.userEnemyCaptureHistoryDataEntry.CaptureFailCount = value;
            }
        }
		
        /// <summary>
        /// Increments through the private setter, which writes straight into the wrapped entry.
        /// </summary>
        public void AddSuccessCount()
        {
            this.CaptureSuccessCount ++;
        }
		
        public void AddFailCount()
        {
            this.CaptureFailCount ++;
        }
		
        /// <summary>
        /// 失敗回数を初期化
        /// </summary>
        public void ResetFailCount()
        {
            this.userEnemyCaptureHistoryDataEntry.ResetFailCount();
        }
		
        /// <summary>
        /// 捕獲の失敗回数と成功回数が共に0かどうか
        /// </summary>
        public bool HasCapturedHistory()
        {
            // True only when no attempt of either kind has been recorded, i.e. fail 0 and success
            // 0; any recorded success or fail makes it false.
            return this.CaptureFailCount == 0 && this.CaptureSuccessCount == 0;
        }
    }
}
