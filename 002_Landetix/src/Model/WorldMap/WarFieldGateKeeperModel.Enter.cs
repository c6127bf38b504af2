namespace Landetix.Model.WorldMap
{
    public partial class WarFieldGateKeeperModel
    {
        /// <summary>
        /// Pays for the entry what the checks require: the war field's stamina and its tickets.
        /// The cost of the mode not in use is 0.
        /// </summary>
        private void Enter()
        {
            userModel.ReduceStamina(warFieldModel.NeedStamina);
            inventoryItemWarFieldTicket.Decrease(warFieldModel.WarFieldTicketNum);
        }
    }
}
