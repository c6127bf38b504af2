/*
 * Adds nothing beyond AbstractGiftModel; its only constructor passes the gift master entry to the
 * base.
 */
namespace Landetix.Model.Item {
    using TeldaRel;
    using Landetix.Dao.MasterData;
    using Landetix.GameComponent;
    using Landetix.Model.Inventory;

    public class LimitBreakMaterialGiftModel : AbstractGiftModel {
        
        public LimitBreakMaterialGiftModel(GiftMasterEntry gift) : base(gift) {
        }
        
	}
}
