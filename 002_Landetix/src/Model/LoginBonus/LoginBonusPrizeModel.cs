/*
 * Works out, for one login bonus prize, whether it is received, just received or not yet received
 * by comparing the player's current count with the prize's required count. It also resolves the
 * prize's representative item to inventory item data.
 */
namespace Landetix.Model.LoginBonus
{
    using Landetix.Dao.ImmutableDao;
    using Landetix.Model.Inventory;
    using System;

    public class LoginBonusPrizeModel
    {
        
        private LoginBonusPrize loginBonusPrize;
        private int currentCount;
        private int maxCount;

        public LoginBonusPrizeModel(int currentCount, int maxCount, LoginBonusPrize loginBonusPrize)
        {
            this.currentCount = currentCount;
            this.maxCount = maxCount;
            this.loginBonusPrize = loginBonusPrize;
        }

        private LoginBonusPrizeItem PrizeItem
        {
            get
            {
                // A prize without a representative item throws here, so PrizeCount and GetItem
                // throw as well.
                LoginBonusPrizeItem prizeItem = this.loginBonusPrize.RepresentativePrizeItem;
                if (prizeItem == null)
                {
                    throw new Exception("no prize is set.");
                }
                return prizeItem;
            }
        }

        public int PrizeCount
        {
            get
            {
                if (PrizeItem != null)
                {
                    return this.PrizeItem.Count;
                }
                return 0;
            }
        }

        public ReceivedType GetReceivedType()
        {
            // At count 0 the prize whose required count equals the maximum counts as just
            // received: with a maximum of 7, the prize requiring 7 is the one returned.
            if (currentCount == 0 && maxCount == loginBonusPrize.RequiredCount)
            {
                return ReceivedType.JustReceived;
            }
            // Otherwise, at count 3 a prize requiring 3 is just received, one requiring 2 is
            // received, and one requiring 5 is not yet received.
            if (currentCount == loginBonusPrize.RequiredCount)
            {
                return ReceivedType.JustReceived;
            }
            else if (currentCount > loginBonusPrize.RequiredCount)
            {
                return ReceivedType.Received;
            }
            else
            {
                return ReceivedType.UnReceived;
            }
        }

        public bool IsNextReceivePrize()
        {
            // At count 3 this picks the prize requiring 4.
            return currentCount + 1 == loginBonusPrize.RequiredCount;
        }

        public IItem GetItem()
        {
            InventoryItemType itemType = InventoryItemType.Convert(this.PrizeItem.Name, (uint)this.PrizeItem.Value, (uint)this.PrizeItem.Type);
            // These master types are looked up by type with the prize value as element ID, and any
            // other type is looked up by type alone.
            switch (itemType.MasterDataName)
            {
                case "CharacterMaster":
                case "EvolutionMaterialMaster":
                case "GachaTicketMaster":
                case "TraitBookMaster":
                case "LimitBreakMaterialMaster":
                    return InventoryDataModel.GetItemData(itemType, (uint)this.PrizeItem.Value);
                default:
                    return InventoryDataModel.GetItemData(itemType);
            }
        }
    }
}
