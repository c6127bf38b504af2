/*
 * Builds Enemy objects for a war field by joining three sources: the war field enemy master entry
 * for an ID, the character master entry it points to through CharacterID, and the player's capture
 * history for that enemy ID. Both build methods follow the same lookup path and pass the shared
 * battle lottery builder and the capture rarity limit into the Enemy constructor. They differ only
 * in whether a variation from a unit set is supplied. Looking up capture history can insert a new
 * empty history record as a side effect.
 */
using Landetix.Dao.MasterData;
using Landetix.Library;

namespace Landetix.Model.WarField.Preparation
{
    /// <summary>
    /// 敵を構築するクラス
    /// </summary>
    public class EnemyBuilder
    {
        UserEnemyCaptureHistoryModelBuilder captureHistoryModelBuilder;

        Landetix.Model.WarField.Loot.WarFieldBattleLotteryBuilder battleLotteryBuilder;

        uint maxCapturableRarity;

        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        /// <param name="captureHistoryModelBuilder">ゲット履歴ビルダー</param>
        /// <param name="battleLotteryBuilder">戦闘ロットビルダー</param>
        public EnemyBuilder(
            UserEnemyCaptureHistoryModelBuilder captureHistoryModelBuilder,
            Landetix.Model.WarField.Loot.WarFieldBattleLotteryBuilder battleLotteryBuilder)
        {
            this.captureHistoryModelBuilder = captureHistoryModelBuilder;
            this.battleLotteryBuilder = battleLotteryBuilder;
            // Read once here, so every Enemy from this builder gets the limit as it stood when the
            // builder was created.
            this.maxCapturableRarity = Landetix.GameComponent.Common.GlobalConfig.MaxCapturableRarity;
        }

        /// <summary>
        /// 戦場敵IDから敵を構築します。
        /// </summary>
        /// <returns>
        /// 構築した敵が返却されます。
        /// </returns>
        /// <param name='enemyID'>生成する戦場敵のID</param>
        public Enemy BuildByEnemyID(uint enemyID)
        {
            WarFieldEnemyMasterEntry warFieldEnemyMasterEntry = ((TeldaRel.Transaction.Dao)TeldaRel.Transaction.Dao.GetInstance<WarFieldEnemyMaster>()).GetEntry<WarFieldEnemyMasterEntry>(enemyID);
            CharacterMasterEntry characterMasterEntry = ((TeldaRel.Transaction.Dao)TeldaRel.Transaction.Dao.GetInstance<CharacterMaster>()).GetEntry<CharacterMasterEntry>(warFieldEnemyMasterEntry.CharacterID);
            // Creates and stores a zeroed history record when the player has none for this enemy
            // ID, so the Enemy always receives a model.
            UserEnemyCaptureHistoryModel userEnemyCaptureHistoryModel = captureHistoryModelBuilder.BuildByWarFieldEnemyID(enemyID);
			
            // No variation is passed on this path; BuildByEnemyUnitSetContentEnemy passes the one
            // from the unit set content instead.
            return new Enemy(warFieldEnemyMasterEntry, characterMasterEntry, userEnemyCaptureHistoryModel, this.maxCapturableRarity, this.battleLotteryBuilder, null);
        }

        /// <summary>
        /// 戦場敵から敵を構築します。
        /// </summary>
        /// <returns>
        /// 構築した敵が返却されます。
        /// </returns>
        /// <param name="setContentEnemy">構築する戦場敵</param>
        public Enemy BuildByEnemyUnitSetContentEnemy(Landetix.Model.WarField.WarFieldEnemyUnitSet.ContentEnemy setContentEnemy)
        {
            // The content's ID serves as the war field enemy ID for all three lookups below.
            uint enemyID = setContentEnemy.ID;
            WarFieldEnemyMasterEntry warFieldEnemyMasterEntry = ((TeldaRel.Transaction.Dao)TeldaRel.Transaction.Dao.GetInstance<WarFieldEnemyMaster>()).GetEntry<WarFieldEnemyMasterEntry>(enemyID);
            CharacterMasterEntry characterMasterEntry = ((TeldaRel.Transaction.Dao)TeldaRel.Transaction.Dao.GetInstance<CharacterMaster>()).GetEntry<CharacterMasterEntry>(warFieldEnemyMasterEntry.CharacterID);
            UserEnemyCaptureHistoryModel userEnemyCaptureHistoryModel = captureHistoryModelBuilder.BuildByWarFieldEnemyID(enemyID);

            var variation = setContentEnemy.Variation;
            return new Enemy(warFieldEnemyMasterEntry, characterMasterEntry, userEnemyCaptureHistoryModel, this.maxCapturableRarity, this.battleLotteryBuilder, variation);
        }
    }
}
