/*
 * Pairs a required evolution material from master data with the user's matching inventory entry.
 * The result is a model that knows both the required count and the user's item.
 */
using Landetix.Dao.MasterData;
using Landetix.Model.Inventory;

namespace Landetix.Model.Character.Evolution
{
    /// <summary>
    /// ユーザーに紐付いた進化必要素材のビルダ
    /// </summary>
    public class UserRequiredEvolutionMaterialItemBuilder
    {
        private EvolutionMaterialInventory evolutionMaterialInventory;

        public UserRequiredEvolutionMaterialItemBuilder()
        {
            // The inventory is looked up once per builder and reused for every BuildByRequiredItem
            // call.
            this.evolutionMaterialInventory = InventoryModel.GetInventory<EvolutionMaterialInventory>();
        }

        /// <summary>
        /// 必要素材のマスターから、ユーザーと紐付いたモデルを作成する
        /// </summary>
        /// <returns>ユーザーと紐付いたモデル</returns>
        /// <param name="requiredItem">必要素材のマスターのエントリ</param>
        public UserRequiredEvolutionMaterialItemModel BuildByRequiredItem(RequiredItem requiredItem)
        {
            // inventoryからユーザーが持つマスターが一致しているモデルを取り出す
            var inventoryModel = evolutionMaterialInventory.GetByElementID(requiredItem.ID);

            return new UserRequiredEvolutionMaterialItemModel(requiredItem, inventoryModel);
        }
    }
}
