/*
 * Supplies character item data. Each element ID becomes a new CharacterItemData, which throws for
 * an unknown character, and iteration runs over CharacterMaster entries under the Character type.
 */
namespace Landetix.Model.Inventory
{
    public class CharacterItemDataManager : ItemDataCacheManager
    {
        public CharacterItemDataManager()
        {
        }

        protected override IItem CreateItemDataInstance(uint elementID)
        {
            return new CharacterItemData(elementID);
        }

        public override IItemDataIterator GetItemDataIterator()
        {
            return new DaoBaseItemDataIter<Landetix.Dao.MasterData.CharacterMaster, Landetix.Dao.MasterData.CharacterMasterEntry>(InventoryItemType.Character);
        }
    }
}
