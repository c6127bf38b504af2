/*
 * Adds nothing to AbstractGiftModel; its one constructor only passes a gift master entry to the
 * base.
 */
namespace Landetix.Model.Item {
    using TeldaRel;
    using Landetix.Dao.MasterData;
    using Landetix.GameComponent;
    using Landetix.Model.Inventory;

    public class BattlePowerRecoverItemGiftModel : AbstractGiftModel {
        
        public BattlePowerRecoverItemGiftModel(GiftMasterEntry gift) : base(gift) {
        }
        
	}
}
