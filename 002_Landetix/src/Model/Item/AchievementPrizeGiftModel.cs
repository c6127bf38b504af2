/*
 * Turns one stored achievement prize item into a gift. The constructor derives the amount, element
 * ID, inventory type and item data from the item's count, name, value and type, and giving is left
 * to the base class.
 */
namespace Landetix.Model.Item
{
    using TeldaRel;
    using TeldaRel.Transaction;
    using Landetix.Dao.MutableDao;
    using Landetix.GameComponent;
    using Landetix.Model.Inventory;
    using System;

    public class AchievementPrizeGiftModel : AbstractGiftModel
    {
        private Landetix.Dao.MutableDao.AchievementItem achievementItem;

        public AchievementPrizeGiftModel(Landetix.Dao.MutableDao.AchievementItem achievementItem, uint giftID = 0)
        {
            this.achievementItem = achievementItem;
            this.amount = this.achievementItem.ItemCount;
            this.itemID = InventoryItemType.ConvertToElementID(this.achievementItem.ItemName, this.achievementItem.ItemValue, this.achievementItem.ItemType);
            this.itemType = InventoryItemType.Convert(this.achievementItem.ItemName, this.achievementItem.ItemValue, this.achievementItem.ItemType);
            this.itemModel = InventoryDataModel.GetItemData(this.itemType, this.itemID);
            // With the default of 0 the gift has no usable ID, and
            // GiftBundleListModelBuilder.BuildByGifts throws when it meets such a gift.
            this.GiftID = giftID;
        }

        public override void Give()
        {
            base.Give();
        }
    }
}
