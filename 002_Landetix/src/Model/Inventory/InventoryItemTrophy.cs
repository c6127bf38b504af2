/*
 * Presents a trophy as an inventory item whose count is 0 or 1, depending on whether a player
 * trophy entry is attached. One constructor wraps a held trophy entry, and the other builds a view
 * of an unheld trophy from its ID alone. Both only log a warning when master data is missing
 * instead of throwing. Increase and Decrease keep no count here; they add or remove the entry
 * through the inventory of the trophy item type.
 */
using Landetix.Dao.PlayerData;
using TeldaRel.Transaction;

namespace Landetix.Model.Inventory
{
	public class InventoryItemTrophy : IInventoryItem,IInventoryItemTrophy
	{
		private UserTrophyDataEntry userTrophyDataEntry = null;
		private TrophyItemData itemData = null;
		
		public InventoryItemTrophy(UserTrophyDataEntry userTrophyDataEntry)
		{
			this.userTrophyDataEntry = userTrophyDataEntry;
			itemData = InventoryDataModel.GetItemData<TrophyItemData>(InventoryItemType.Trophy, userTrophyDataEntry.TrophyID);
			if(null == this.userTrophyDataEntry || null == itemData ) {
				Debug.LogWarning ("Can't create InventoryItemTrophy instance. TrophyID: " + userTrophyDataEntry.TrophyID);
			}
			
		}

		public InventoryItemTrophy(uint trophyID)
		{
			// Without a player entry, InstanceID and Count both report 0.
			userTrophyDataEntry = null;
			itemData = InventoryDataModel.GetItemData<TrophyItemData>(InventoryItemType.Trophy, trophyID);
			if(null == itemData ) {
				Debug.LogWarning ("Can't create InventoryItemTrophy instance. TrophyID: " + trophyID);
			}
			
		}

		public IItem ItemData
		{
			get { return itemData; }
		}
		
		public uint InstanceID
		{
			get { return (uint)(null == userTrophyDataEntry ? 0 : userTrophyDataEntry.ID); }
		}

		public uint Count
		{
			get { return (uint)(null == userTrophyDataEntry ? 0 : 1); }
		}
		
		public uint MaxCount
		{
			get { return 1; }
		}

		/// <value>The last got time.</value>
		public long LastGotTime
		{
			get { return 0; }
		}

		/// <value><c>true</c> if is new; otherwise, <c>false</c>.</value>
		public bool IsNew
		{
			get { return false; }
		}

		public ITrophyItemData TrophyItemData
		{ 
			get { return itemData; }
		}
		
		public bool Increase(uint num)
		{
			IInventory invenroty = InventoryModel.GetInventory(ItemData.ItemType);
			// Adds by the trophy's ElementID with num passed through, and always reports true.
			invenroty.AddEntry( ItemData.ElementID, num );
			return true;
		}

		/// <summary>
		/// Decrease the specified num.
		/// ※引数はいつも1を渡す。
		/// </summary>
		/// <param name="num">Number.</param>
		public bool Decrease(uint num)
		{
			IInventory invenroty = InventoryModel.GetInventory(ItemData.ItemType);
			// Removes by InstanceID, whatever num is.
			invenroty.RemoveEntry( InstanceID );
			return true;
		}

		public override string ToString ()
		{
			return string.Format ("[InventoryItemTrophy: InstanceID={0}, Count={1}, ItemData={2}]", InstanceID, Count, TrophyItemData);
		}
	}
}
