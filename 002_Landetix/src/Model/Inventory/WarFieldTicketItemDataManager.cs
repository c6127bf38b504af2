/*
 * Supplies war-field ticket item data to the cache manager: each element ID gets a new
 * WarFieldTicketItemData, and iteration walks the ConsumptionItemMaster entries for the
 * WarFieldTicket type.
 */
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Model.Inventory;

namespace Landetix.Model.Inventory {
    public class WarFieldTicketItemDataManager : ItemDataCacheManager {
        private InventoryItemType itemType;
        public WarFieldTicketItemDataManager() {
            itemType = InventoryItemType.WarFieldTicket;
        }

        protected override IItem CreateItemDataInstance(uint elementID) {
            return new WarFieldTicketItemData(elementID);
        }

        public override IItemDataIterator GetItemDataIterator() {
            return new DaoBaseItemDataIter<ConsumptionItemMaster, ConsumptionItemMasterEntry>(itemType);
        }
    }
}
