/*
 * Stores the battle-power recovery items given to Initialize and finds one by its inventory item
 * type.
 */
using System.Collections.Generic;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.Pvp.Model
{
	public class PvpUserItemCollection : GameBehaviour, IPvpUserItemCollection
	{
		private List<IPvpBattlePowerRecoverItem> battlePowerRecoverItems;

		public void Initialize(List<IPvpBattlePowerRecoverItem> battlePowerRecoverItems)
		{
			this.battlePowerRecoverItems = battlePowerRecoverItems;
		}

		public IPvpBattlePowerRecoverItem FindBattlePowerRecoverItemByItemType(InventoryItemType itemType)
		{
			// Returns the first match, or null when no item has that type.
			return this.battlePowerRecoverItems.Find((eachItem) => { return eachItem.BattlePowerRecoverItemInventory.ItemType == itemType; });
		}
	}
}
