/*
 * Wraps a required evolution material together with the user's inventory item, and adds Consume,
 * which takes the required number off that item.
 */
using System;
using Landetix.Dao.MasterData;
using Landetix.Model.Inventory;

namespace Landetix.Model.Character.Evolution
{
    /// <summary>
    /// ユーザーに紐付いた進化必要素材のモデル
    /// </summary>
    public class UserRequiredEvolutionMaterialItemModel : UserRequiredItemModelBase<InventoryItemEvolutionMaterial>
    {
        public UserRequiredEvolutionMaterialItemModel(
            RequiredItem requiredItem,
            InventoryItemEvolutionMaterial userItem)
            : base(requiredItem, userItem)
        {
        }

        /// <summary>
        /// 進化の素材を消費する
        /// ユーザーが所持していないこともあるが、
        /// これはModel層なので感知しない
        /// </summary>
        public void Consume()
        {
            // Decrease signals failure by returning false. Consume turns that into an exception,
            // so callers must catch it rather than check a return value.
            bool isSucceeded = this.userRequiredItem.Decrease(this.Num);
            if (!isSucceeded)
            {
                throw new Exception("Could not consume item! Maybe the user doesn't have enough items!");
            }
        }
    }
}
