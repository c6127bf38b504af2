/*
 * Looks up a battle power recovery item by its inventory item type.
 */
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpUserItemCollection
    {
        IPvpBattlePowerRecoverItem FindBattlePowerRecoverItemByItemType(InventoryItemType itemType);
    }
}
