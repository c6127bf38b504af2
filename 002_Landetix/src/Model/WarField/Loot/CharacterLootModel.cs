/*
 * Represents a captured enemy character as a loot entry. It takes a gift bundle that is already
 * built instead of building one from a loot master, and it keeps no loot master. Its grade and
 * type are fixed in overrides, so base members that read the master are not reached through it.
 * Its Type makes LootModelList treat it as capture loot. Opening it logs the first gift's element
 * ID before the base class gives the gifts.
 */
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;
using Landetix.Model.Item;
using Landetix.Model.Inventory;
using Landetix.Model.WarField.Preparation;
using UnityEngine;
using Statics = UnityEngine.Object;

namespace Landetix.Model.WarField.Loot {
    /// <summary>
    /// 報酬：武将
    /// </summary>
    public class CharacterLootModel : LootModelBase {
        public AbstractGiftModel giftModel;
        public uint characterID;
        private UserEnemyCaptureHistoryModel userEnemyCaptureHistoryModel;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="lootMaster">報酬マスター</param>
        /// <param name="userLootData">ユーザ報酬データ</param>
        /// <param name="giftBundleListModel">プレゼントモデルリスト</param>
        /// <param name="userEnemyCaptureHistoryModel">敵捕縛履歴データ</param>
        public CharacterLootModel(LootMasterEntry lootMaster, UserLootDataEntry userLootData, GiftBundleListModel giftBundleListModel, UserEnemyCaptureHistoryModel userEnemyCaptureHistoryModel) {
            // lootMaster stays null whatever is passed in, which is why Grade and Type are
            // overridden below.
            this.lootMaster = null;
            this.userLootData = userLootData;
            giftsModel = giftBundleListModel;

            this.userEnemyCaptureHistoryModel = userEnemyCaptureHistoryModel;
        }

        // 報酬ID
        public uint LootID {
            get {
                return characterID;
            }
        }


        // 報酬のグレード
        public override LootMasterEntry.LootGrade Grade {
            get {
                return LootMasterEntry.LootGrade.RARE;
            }
        }

        // 報酬の種別
        public override LootMasterEntry.LootType Type {
            get {
                return LootMasterEntry.LootType.WarFieldCaptureCharacter;
            }
        }


        // 武将のアイテムデータを参照する
        public CharacterItemData InventoryItemCharacter {
            get {
                // Looks up inventory character data by characterID, the same value that LootID
                // returns.
                return InventoryDataModel.GetItemData<CharacterItemData>(InventoryItemType.Character, characterID);
            }
        }

        // 武将の名前を取得する。
        public string CharacterName {
            get {
                return InventoryItemCharacter.ItemName;
            }
        }

        public override void Open() {
            // Goes through the base Open, so the gifts are given and the open event fires only
            // once per instance.
            Debug.Log("Captured Enemy: " + giftsModel.GetFirstGiftModel().ElementID);
            base.Open();
        }
    }
}
