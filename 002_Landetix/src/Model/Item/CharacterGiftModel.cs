/*
 * Gift of a character at a given level, built either from an explicit ID, amount and level or from
 * a gift master entry. Giving first records whether the character is new to the collection, then
 * adds it to the inventory.
 */
namespace Landetix.Model.Item
{
    using TeldaRel;
    using TeldaRel.Transaction;
    using Landetix.Dao.MasterData;
    using Landetix.GameComponent;
    using Landetix.Model.Inventory;

    public class CharacterGiftModel : AbstractGiftModel
    {
        private uint level;

        public CharacterGiftModel(uint itemID, uint amount, uint level)
        {
            this.amount = amount;
            this.level = level;            
            this.itemID = itemID;
            this.itemType = InventoryItemType.Character;
            this.itemModel = InventoryDataModel.GetItemData(this.itemType, itemID);
        }

        public CharacterGiftModel(GiftMasterEntry gift) : base(gift)
        {
            if (gift.GiftSettings.ContainsKey("Level"))
            {
                // The setting is read through ToString, so any stored value whose text is an
                // unsigned number works, and any other text makes uint.Parse throw.
                this.level = uint.Parse(gift.GiftSettings["Level"].ToString());
            }
            else
            {
                this.level = 1;
            }
        }

        public uint Level
        {
            get { return level; }
        }

        public override void Give()
        {
            // Checked before AddEntry, so the flag reflects the collection as it stood before this
            // gift.
            isNew = UserItemCollectionModelUtility.IsNew(this.itemModel.ItemType, this.itemModel.ElementID);
            InventoryModel.AddEntry(this.ItemType, this.ElementID, this.Amount);
        }
    }
}
