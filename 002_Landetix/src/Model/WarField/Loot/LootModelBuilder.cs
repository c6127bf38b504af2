/*
 * Turns the player's stored loot records into reward models. Each record's LootIDType picks the
 * model. A character ID gives a CharacterLootModel with a gift bundle for that character and its
 * capture history. A master ID gives a TreasureLootModel built from the loot master entry.
 * BuildAll and BuildByEnemyUnitIDAndSlotID only choose which records pass through BuildByUserLoot.
 * Remove deletes a model's record from the user loot store.
 */
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;
using Landetix.Model.WarField.Preparation;
using Landetix.Model.Item;
using UnityEngine;
using System.Collections.Generic;

namespace Landetix.Model.WarField.Loot {
    /// <summary>
    /// 戦役の報酬モデル生成
    /// </summary>
    public class LootModelBuilder {
        private LootMaster lootMasterDao;
        private UserLootData userLootDataDao;
        private UserEnemyCaptureHistoryModelBuilder userEnemyCaptureHistoryModelBuilder;
        public LootModelBuilder() {
            // The user loot store is fetched once here. The loot master store is fetched only when
            // it is first needed.
            this.userLootDataDao = HeapManager.Get(typeof(UserLootData).ToString()) as UserLootData;
            userEnemyCaptureHistoryModelBuilder = new UserEnemyCaptureHistoryModelBuilder();
        }

        /// <summary>
        /// ユーザLootIDに紐づく報酬モデルを返す。
        /// </summary>
        public ILootModel BuildByUserLoot(UserLootDataEntry userLootData) {
            ILootModel lootModel = null;

            // LootID種別の判定
            switch (userLootData.Type) {
                case UserLootDataEntry.LootIDType.Character:
                    var giftBundleListModel = new GiftBundleListModelBuilder().BuildByCharacterID(userLootData.LootID);
                    var userEnemyCaptureHistoryModel = this.userEnemyCaptureHistoryModelBuilder.BuildByWarFieldEnemyID(userLootData.EnemyID);
                    lootModel = new CharacterLootModel(null, userLootData, giftBundleListModel, userEnemyCaptureHistoryModel);
                    break;
                case UserLootDataEntry.LootIDType.Master:
                    // Fetched on the first master-type record, then reused by this builder.
                    if (lootMasterDao == null) {
                        lootMasterDao = HeapManager.Get(typeof(LootMaster).ToString()) as LootMaster;
                    }
                    // The loot master is keyed by the LootID written as a string.
                    var lootMasterEntry = lootMasterDao.GetEntry(userLootData.LootID.ToString()) as LootMasterEntry;
                    lootModel = new TreasureLootModel(lootMasterEntry, userLootData);
                    break;
                default:
                    // Any other LootIDType stops the build with an exception, so BuildAll fails as
                    // a whole if one record has an unknown type.
                    throw new UnityEngine.UnityException("no loot type defined" + userLootData.Type);
            }
            return lootModel;
        }

        public List<ILootModel> BuildAll() {
            // Models come back in the store's entry order, one per record.
            var userLootModelList = this.userLootDataDao.Entries<UserLootDataEntry>();
            return BuildByUserLootList(userLootModelList);
        }

        private List<ILootModel> BuildByUserLootList(List<UserLootDataEntry> userLootDataList) {
            List<ILootModel> lootModels = new List<ILootModel>();
            userLootDataList.ForEach((UserLootDataEntry userLootData) => {
                lootModels.Add(BuildByUserLoot(userLootData));
            });
            return lootModels;
        }

        public List<ILootModel> BuildByEnemyUnitIDAndSlotID(uint enemyUnitID, byte slotID) {
            // Only the records tied to this enemy unit and slot are turned into models, in the
            // order the store returns them.
            List<UserLootDataEntry> userLootDataList = userLootDataDao.FindByEnemyUnitIDAndSlotID(enemyUnitID, slotID);
            List<ILootModel> lootModelList = new List<ILootModel>();
            foreach (UserLootDataEntry userLootData in userLootDataList) {
                lootModelList.Add(BuildByUserLoot(userLootData));
            }
            return lootModelList;
        }


        // 報酬を消去する。
        public void Remove(ILootModel lootModel) {
            // Needs a model that has a user loot entry, because UserLootData throws otherwise. The
            // entry is removed by its ID as a string.
            UserLootDataEntry targetEntry = lootModel.UserLootData;
            this.userLootDataDao.RemoveEntry(targetEntry.ID.ToString());
        }
    }
}
