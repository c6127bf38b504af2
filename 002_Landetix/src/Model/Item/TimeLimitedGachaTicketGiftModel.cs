/*
 * Inherits all behavior from AbstractGiftModel; its single constructor simply forwards a gift
 * master entry to the base.
 */
namespace Landetix.Model.Item {
    using TeldaRel;
    using Landetix.Dao.MasterData;
    using Landetix.GameComponent;
    using Landetix.Model.Inventory;

    public class TimeLimitedGachaTicketGiftModel : AbstractGiftModel {
        
        public TimeLimitedGachaTicketGiftModel(GiftMasterEntry gift) : base(gift) {
        }
        
	}
}
