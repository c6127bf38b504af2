/*
 * Static helpers over the shared item collection data: checking whether an item has no record yet,
 * and incrementing an item's count after creating its record if needed.
 */
namespace Landetix.Model.Item {
    using TeldaRel;
    using TeldaRel.Transaction;
    using Landetix.Dao.PlayerData;
    using Landetix.GameComponent;
    using Landetix.Model.Inventory;

    public class UserItemCollectionModelUtility {
        
        public UserItemCollectionModelUtility() {
        }

        public static bool IsNew(InventoryItemType itemType, uint elementID)
        {
            UserItemCollectionData userItemCollectionData = (UserItemCollectionData)HeapManager.Get(typeof(UserItemCollectionData).ToString());

            // Creation is turned off, so an item counts as new exactly when no record exists.
            var entry = userItemCollectionData.FindRecord(itemType.MasterDataName, elementID, false);
            return entry == null;
        }

        public static uint IncrementGetCount(InventoryItemType itemType, uint elementID, uint count)
        {
            // Creation is turned on here, so a first increment starts a new record.
            var item = new UserItemCollectionModelBuilder().Build(itemType, elementID, true);

            return item.Increment(count);
        }
	}
}
