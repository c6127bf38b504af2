/*
 * Adds no behavior of its own; the only constructor hands a gift master entry to
 * AbstractGiftModel.
 */
namespace Landetix.Model.Item {
    using TeldaRel;
    using Landetix.Dao.MasterData;
    using Landetix.GameComponent;
    using Landetix.Model.Inventory;

    public class BoxGachaTicketGiftModel : AbstractGiftModel {
        
        public BoxGachaTicketGiftModel(GiftMasterEntry gift) : base(gift) {
        }
        
	}
}
