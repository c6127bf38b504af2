using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;

namespace Landetix.Model.WarField.Loot {
    /// <summary>
    /// 報酬：宝箱. Its gifts, grade and type come from the loot master.
    /// </summary>
    public class TreasureLootModel : LootModelBase {
        public TreasureLootModel(LootMasterEntry lootMaster, UserLootDataEntry userLootData) : base(lootMaster, userLootData) {
        }
    }
}
