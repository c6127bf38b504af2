/*
 * Supplies box gacha ticket item data for the type given at construction. Each
 * BoxGachaTicketItemData it creates is bound to that type rather than to the requested element ID.
 * Iteration runs over GachaTicketMaster entries under the same type.
 */
namespace Landetix.Model.Inventory
{
    public class BoxGachaTicketItemDataManager : ItemDataCacheManager
    {
        public BoxGachaTicketItemDataManager(InventoryItemType itemType)
        {
            ItemType = itemType;
        }

        public InventoryItemType ItemType
        {
            get;
            private set;
        }

        /// <summary>
        /// The element ID is not passed on. The instance finds its master entry through
        /// ItemType.ElementID.
        /// </summary>
        protected override IItem CreateItemDataInstance(uint elementID)
        {
            return new BoxGachaTicketItemData(ItemType);
        }

        public override IItemDataIterator GetItemDataIterator()
        {
            return new DaoBaseItemDataIter<Landetix.Dao.MasterData.GachaTicketMaster, Landetix.Dao.MasterData.GachaTicketMasterEntry>(ItemType);
        }
    }
}
