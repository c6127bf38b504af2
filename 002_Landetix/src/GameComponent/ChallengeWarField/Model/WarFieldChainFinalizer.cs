/*
 * Ends a chain challenge run. It reads the current chain progress, the session flagged Current and
 * the run's score. Depending on its two flags, it records the score as a ranking high score and
 * opens the loot dropped during the chain. It then builds a result log and clears the run's data.
 * Execute is the only entry point. The result log is built before ResetPlayerData, because that
 * reset removes the chain, score and loot entries that the earlier steps and the log read.
 */
namespace Landetix.GameComponent.ChallengeWarField.Model
{
    using TeldaRel;
    using TeldaRel.Transaction;
    using Landetix;
    using GameBehaviour = Landetix.GameBehaviour;
    using Landetix.Dao.MasterData;
    using Landetix.Dao.PlayerData;
    using Landetix.GameComponent.ChallengeWarField.Model.Ranking;
    using Landetix.HadoopLogs;
    using Landetix.Library;
    using Landetix.Model;
    using Landetix.Model.WarField.Loot;
    using System.Collections.Generic;
    
    public class WarFieldChainFinalizer : GameBehaviour
    {
        /// <summary>
        /// ユーザーの連鎖目録データ
        /// </summary>
        private UserWarFieldChainDataEntry userWarFieldChainData;
        
        /// <summary>
        /// 終了処理ログ。
        /// </summary>
        public ChallengeWarFieldResultLog ResultLog { get; private set; }
        
        /// <summary>
        /// 連鎖戦終了処理を実行する。
        /// </summary>
        /// <param name="isUpdateScore">スコア更新を行うか</param>
        /// <param name="isOpenDroppedLoots">ドロップした報酬を開封するか</param>
        public void Execute(bool isUpdateScore, bool isOpenDroppedLoots)
        {
            // Kept in a field rather than a local so that SendHadoopLog, reached through
            // OpenDroppedLoots, can attach it to each loot log.
            this.userWarFieldChainData = Dao.GetInstance<UserWarFieldChainData>().GetFirstEntry<UserWarFieldChainDataEntry>();
            Debug.Log("WarFieldChainFinalizer.Execute: userWarFieldChainData=" + this.userWarFieldChainData);
            // The session flagged Current is the one WarFieldChainInitializer.Execute marked when
            // the run began. Its challenge ID picks the master entry whose ranking the score is
            // compared against.
            var targetSessionData = Dao.GetInstance<UserChallengeWarFieldSessionData>().GetFirstMatchedEntry<UserChallengeWarFieldSessionDataEntry>(entry => entry.Current);
            ChallengeWarFieldMasterEntry challengeWarField = Dao.GetInstance<ChallengeWarFieldMaster>().GetEntry<ChallengeWarFieldMasterEntry>(targetSessionData.ChallengeWarFieldID);
            UserWarFieldChainScoreDataEntry chainScoreData = Dao.GetInstance<UserWarFieldChainScoreData>().GetFirstEntry<UserWarFieldChainScoreDataEntry>();
            // Stays false when score updating is skipped, so the result log then reports no new
            // record.
            bool chainRecorded = false;
            if (isUpdateScore)
            {
                chainRecorded = this.UpdateScore(challengeWarField, chainScoreData);
            }
            if (isOpenDroppedLoots)
            {
                this.OpenDroppedLoots();
            }
            // Reads the score entry before ResetPlayerData removes it. ResetPlayerData also
            // deletes the chain entry this log is built from. After Execute, ResultLog is the only
            // outcome a caller can read.
            this.ResultLog = ChallengeWarFieldResultLog.Create(this.userWarFieldChainData, chainScoreData.Score, chainRecorded);
            HeapManager.Remove("WarField.CurrentWarFieldID");
            HeapManager.Remove("WarField.BattleResult");
            // This must stay the last step. Afterwards the session, loot, event lot, chain
            // setting, chain, score and chain loot entries are all removed.
            this.ResetPlayerData();
        }
        
        /// <summary>
        /// 勝利した場合はスコアを更新する。またサカ証ランキングに記録する。
        /// </summary>
        private bool UpdateScore(ChallengeWarFieldMasterEntry challengeWarFieldMaster, UserWarFieldChainScoreDataEntry chainScoreData)
        {
            ChallengeWarFieldSakashoRankingMapper rankingMapper = new ChallengeWarFieldSakashoRankingMapper(challengeWarFieldMaster);
            UserChallengeWarFieldRankingScore rankingScore = new UserChallengeWarFieldRankingScore(rankingMapper.RankingKey, rankingMapper.Mode, rankingMapper.OpenedAt);
            // The stored ranking value is a double, and both sides are truncated to int before
            // comparing. A stored 0 is treated as no record yet.
            int currentHighScore = (int)rankingScore.GetDouble();
            int score = (int)chainScoreData.Score;
            // Example: stored 1200 and run score 1500 gives an update and returns true. Stored
            // 1500 and run score 1500 returns false, so a tie does not replace the record. Stored
            // 0 accepts any run score, even 0.
            if ((currentHighScore == 0) || (score > currentHighScore))
            {
                rankingScore.Update((double)score);
                Debug.Log("Score updated. current:" + currentHighScore + " new:" + score);
                return true;
            }
            else
            {
                Debug.Log("Score not updated. current:" + currentHighScore + " new:" + score);
                return false;
            }
        }
        
        /// <summary>
        /// ドロップした取得報酬を開封する
        /// </summary>
        private void OpenDroppedLoots()
        {
            UserWarFieldChainLootData chainLootDataEntries = Dao.GetInstance<UserWarFieldChainLootData>();
            List<UserLootDataEntry> droppedUserLootDataList = new List<UserLootDataEntry>();
            
            // Each chain loot entry is wrapped as a UserLootDataEntry so the generic loot model
            // builder can take it.
            chainLootDataEntries.Entries<UserWarFieldChainLootDataEntry>().ForEach(
                delegate(UserWarFieldChainLootDataEntry chainLootData) {
                    droppedUserLootDataList.Add(new UserLootDataEntry(chainLootData));
                });
            // With no dropped loot there is nothing to log or open, so the method returns before
            // any models are built.
            if (droppedUserLootDataList.Count == 0)
            {
                return;
            }
            
            LootModelListBuilder liootModelListBuilder = new LootModelListBuilder();
            LootModelList lootModelList = liootModelListBuilder.BuildByUserLootDataEntries(droppedUserLootDataList);
            // Logging runs before OpenAllDropped, so each loot model is logged before it is
            // opened.
            this.SendHadoopLog(lootModelList);
            lootModelList.OpenAllDropped();
        }
        
        /// <summary>
        /// プレイヤーデータをリセットする。
        /// </summary>
        private void ResetPlayerData()
        {
            // The general UserLootData table is cleared here along with the chain tables. The
            // initializer rebuilds the chain setting, chain, score and chain loot entries for the
            // next run.
            Dao.GetInstance<UserWarFieldSessionData>().RemoveAllEntries<UserWarFieldSessionDataEntry>();
            Dao.GetInstance<UserLootData>().RemoveAllEntries<UserLootDataEntry>();
            Dao.GetInstance<UserWarFieldEventPreLotData>().RemoveAllEntries<UserWarFieldEventPreLotDataEntry>();
            Dao.GetInstance<UserWarFieldChainSettingData>().RemoveAllEntries<UserWarFieldChainSettingDataEntry>();
            Dao.GetInstance<UserWarFieldChainData>().RemoveAllEntries<UserWarFieldChainDataEntry>();
            Dao.GetInstance<UserWarFieldChainScoreData>().RemoveAllEntries<UserWarFieldChainScoreDataEntry>();
            Dao.GetInstance<UserWarFieldChainLootData>().RemoveAllEntries<UserWarFieldChainLootDataEntry>();
        }
        
        private void SendHadoopLog(LootModelList lootModelList)
        {
            // Sends one log per loot model, each tagged with the chain progress loaded in Execute.
            // This is only reached through Execute, so that field is set by then.
            lootModelList.LootModels.ForEach(
                delegate(ILootModel lootModel) {
                    lootModel.SendHadoopLog(this.userWarFieldChainData);
                });
        }
    }
}
