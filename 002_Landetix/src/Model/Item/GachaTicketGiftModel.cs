/*
 * No behavior of its own: the single constructor gives a gift master entry to AbstractGiftModel.
 */
namespace Landetix.Model.Item {
    using TeldaRel;
    using Landetix.Dao.MasterData;
    using Landetix.GameComponent;
    using Landetix.Model.Inventory;

    public class GachaTicketGiftModel : AbstractGiftModel {
        
        public GachaTicketGiftModel(GiftMasterEntry gift) : base(gift) {
        }
        
	}
}
