namespace Landetix.Model.Item {
    using TeldaRel;
    using Landetix.Dao.MasterData;
    using Landetix.GameComponent;
    using Landetix.Model.Inventory;

    public class WarFieldTicketGiftModel : AbstractGiftModel {
        
        /// <summary>
        /// Adds no behavior of its own; the only constructor hands its gift master entry to
        /// AbstractGiftModel.
        /// </summary>
        public WarFieldTicketGiftModel(GiftMasterEntry gift) : base(gift) {
        }
        
	}
}
