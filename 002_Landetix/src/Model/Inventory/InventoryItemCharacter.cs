/*
 * Represents one owned character as an inventory item with a count of exactly 1. It pairs the
 * player's UserCharacterDataEntry with the character's item data. Increase, Decrease and Sell
 * leave this object unchanged and instead go to the inventory for the item type, which adds or
 * removes whole character entries.
 */
using Landetix.Dao.PlayerData;

namespace Landetix.Model.Inventory
{
    public class InventoryItemCharacter : IInventoryItem, ISalesItem
    {
        #region fields
        // ユーザーの持つ武将情報
        private UserCharacterDataEntry characterDataEntry;

        // マスターデータ
        private CharacterItemData itemData;
        #endregion

        public InventoryItemCharacter(UserCharacterDataEntry inCharacterDataEntry)
        {
            characterDataEntry = inCharacterDataEntry;
            itemData = InventoryDataModel.GetItemData<CharacterItemData>(InventoryItemType.Character, inCharacterDataEntry.CharacterID);

            // Only a warning is logged when either part is missing.
            if(characterDataEntry == null || itemData == null){
                Debug.LogWarning("Can't create InventoryItemCharacter instance. CharacterID: " + inCharacterDataEntry.CharacterID);
            }
        }

        #region IInventoryItem implements
        public IItem ItemData
        {
            get { return itemData; }
        }

        public uint InstanceID { get { return characterDataEntry.ID; } }

        public uint Count { get { return 1; } }

        public uint MaxCount { get { return 1; } }

        public long LastGotTime { get { return characterDataEntry.CreatedAt; } }

        public bool IsNew { get { return false; } }

        public uint SalesPrice
        {
            get
            {
                return 1000;
            }
        }
        public uint SalesCountMax { get { return 1; } }

        private bool IsValidEntry
        {
            get
            {
                 return (Count == 0);
            }
        }
        
        public bool Increase(uint num)
        {
            IInventory inventory = InventoryModel.GetInventory(ItemData.ItemType);
            // This adds num new characters with the same ID through the inventory rather than
            // raising this item's count. It returns true in every case.
            inventory.AddEntry(ItemData.ElementID, num);
            return true;
        }

        public bool Decrease(uint num)
        {
            IInventory inventory = InventoryModel.GetInventory(ItemData.ItemType);
            // Exactly this character is removed, whatever value num has.
            inventory.RemoveEntry(InstanceID);
            return true;
        }

        public uint Sell(uint num)
        {
            IInventory inventory = InventoryModel.GetInventory(ItemData.ItemType);
            // This removes this character and then adds the fixed price of 1000 to the user's
            // money, whatever num is. For example, money of 5000 becomes 6000 and 1000 is
            // returned.
            inventory.RemoveEntry(InstanceID);
            
            uint salesPrice = SalesPrice;
            
            UserModel userModel = ModelFacade.Get<UserModel>();
            userModel.Money += (int)SalesPrice;

            return salesPrice;
        }
        #endregion

    }
}
