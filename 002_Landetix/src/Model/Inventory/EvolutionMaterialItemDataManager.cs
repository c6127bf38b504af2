/*
 * Supplies evolution-material master data. CreateItemDataInstance builds an
 * EvolutionMaterialItemData for an element ID, and GetItemDataIterator walks the
 * evolution-material master table tagged with the EvolutionMaterial type.
 */
namespace Landetix.Model.Inventory
{
    using TeldaRel.Transaction;
    using Landetix.Dao.MasterData;

    public class EvolutionMaterialItemDataManager : ItemDataCacheManager
    {
        public EvolutionMaterialItemDataManager()
        {
        }

        protected override IItem CreateItemDataInstance(uint elementID)
        {
            return new EvolutionMaterialItemData(elementID);
        }

        public override IItemDataIterator GetItemDataIterator()
        {
            return new DaoBaseItemDataIter<EvolutionMaterialMaster, EvolutionMaterialMasterEntry>(InventoryItemType.EvolutionMaterial);
        }
    }
}
