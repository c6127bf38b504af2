/*
 * Trophy gift whose amount is fixed at 1 whatever the master entry says, and whose reward name
 * comes from trophy item data.
 */
namespace Landetix.Model.Item
{
    using TeldaRel;
    using TeldaRel.Transaction;
    using Landetix.Dao.MasterData;
    using Landetix.GameComponent;
    using Landetix.Model.Inventory;

    public class TrophyGiftModel : AbstractGiftModel
    {
        private const uint defaultAmount = 1;

        public TrophyGiftModel(GiftMasterEntry giftMaster) : base(giftMaster.ItemTypeID, giftMaster.ItemID, defaultAmount, giftMaster.ID)
        {
        }

        public override string RewardName
        {
            get
            {
                // Item data that is missing or is not trophy data gives an empty name instead of
                // an exception.
                ITrophyItemData trophyItemData = itemModel as ITrophyItemData;
                if (trophyItemData == null)
                {
                    return string.Empty;
                }

                return trophyItemData.RewardName;
            }
        }
    }
}
