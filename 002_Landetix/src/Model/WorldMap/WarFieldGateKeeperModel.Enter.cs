using Landetix.Model.WarField.Preparation;
using TeldaRel.Transaction;

namespace Landetix.Model.WorldMap
{
    public partial class WarFieldGateKeeperModel
    {
        /// <summary>
        /// Pays for the entry what the checks require: the war field's stamina and its tickets.
        /// The cost of the mode not in use is 0. Then keeps the chosen war field and helper where
        /// the war field scene reads them, and the war field as the user's last one. Last, draws the
        /// war field's lot afresh (battle loot, captures, events, rewards) with the deck's and the
        /// helper's luck, as the chain does, for the war field scene to read.
        /// </summary>
        private void Enter()
        {
            userModel.ReduceStamina(warFieldModel.NeedStamina);
            inventoryItemWarFieldTicket.Decrease(warFieldModel.WarFieldTicketNum);
            userModel.LastWarFieldID = warFieldModel.ID;
            HeapManager.Add("WarField.CurrentWarFieldID", warFieldModel.ID);
            HeapManager.Add("WarField.FriendCharacterModel", friendCharacterModel);
            WarFieldPreparationModel preparation = new WarFieldPreparationModelBuilder().BuildByWarFieldID(warFieldModel.ID);
            preparation.Reset();
            preparation.Lot(userDeckModel.TotalLuck, friendCharacterModel == null ? 0 : friendCharacterModel.Luck);
        }
    }
}
