/*
 * Adds no behavior to AbstractGiftModel; it is built either from a gift master entry or from
 * explicit type, ID, amount and gift ID.
 */
namespace Landetix.Model.Item {
    using TeldaRel;
    using Landetix.Dao.MasterData;
    using Landetix.GameComponent;
    using Landetix.Model.Inventory;

    public class CurrencyGiftModel : AbstractGiftModel {
        
        public CurrencyGiftModel(GiftMasterEntry gift) : base(gift) {
        }

        public CurrencyGiftModel(string itemType, uint itemID, uint amount, uint giftID) : base(itemType, itemID, amount, giftID) {
        }
    }
}
