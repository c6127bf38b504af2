/*
 * Adds nothing; its one constructor passes a gift master entry to AbstractGiftModel.
 */
namespace Landetix.Model.Item {
    using TeldaRel;
    using Landetix.Dao.MasterData;
    using Landetix.GameComponent;
    using Landetix.Model.Inventory;

    public class TraitBookGiftModel : AbstractGiftModel {
        
        public TraitBookGiftModel(GiftMasterEntry gift) : base(gift) {
        }
        
	}
}
