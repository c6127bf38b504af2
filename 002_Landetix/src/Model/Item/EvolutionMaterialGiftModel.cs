/*
 * Adds nothing to AbstractGiftModel; its one constructor just forwards a gift master entry to the
 * base.
 */
namespace Landetix.Model.Item {
    using TeldaRel;
    using Landetix.Dao.MasterData;
    using Landetix.GameComponent;
    using Landetix.Model.Inventory;

    public class EvolutionMaterialGiftModel : AbstractGiftModel {
        
        public EvolutionMaterialGiftModel(GiftMasterEntry gift) : base(gift) {
        }
        
	}
}
