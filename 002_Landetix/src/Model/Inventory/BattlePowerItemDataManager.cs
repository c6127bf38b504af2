/*
 * Supplies battle-power item data. Each element ID becomes a new BattlePowerItemData, and
 * iteration runs over CurrencyMaster entries under the BattlePower item type.
 */
namespace Landetix.Model.Inventory
{
    public class BattlePowerItemDataManager : ItemDataCacheManager
    {
        public BattlePowerItemDataManager()
        {
        }

        protected override IItem CreateItemDataInstance(uint elementID)
        {
            return new BattlePowerItemData(elementID);
        }

        public override IItemDataIterator GetItemDataIterator()
        {
            return new DaoBaseItemDataIter<Landetix.Dao.MasterData.CurrencyMaster, Landetix.Dao.MasterData.CurrencyMasterEntry>(InventoryItemType.BattlePower);
        }
    }
}
