/*
 * Plain bundle that wraps a list of gifts and passes give, newness and lookup calls through to
 * them in list order.
 */
namespace Landetix.Model.Item
{
    using TeldaRel;
    using TeldaRel.Transaction;
    using Landetix.Dao.MutableDao;
    using Landetix.GameComponent;
    using Landetix.Model.Inventory;
    using System.Collections.Generic;

    public class GiftModelList : IGiftBundleModel
    {
        private List<AbstractGiftModel> gifts;

        public GiftModelList(List<AbstractGiftModel> gifts)
        {
            // The list is kept by reference, and Gifts and GetGiftList hand out that same list, so
            // changes made through either alter this bundle.
            this.gifts = gifts;
        }

        public List<AbstractGiftModel> Gifts
        {
            get
            {
                return gifts;
            }
        }

        public void Give()
        {
            foreach (AbstractGiftModel gift in gifts)
            {
                gift.Give();
            }
        }

        public bool IsNew()
        {
            // Returns true only when every gift is new, and an empty list counts as all new.
            foreach (AbstractGiftModel gift in gifts)
            {
                if (!gift.IsNew())
                {
                    return false;
                }
            }
            return true;
        }

        public List<AbstractGiftModel> GetGiftList()
        {
            return Gifts;
        }

        public AbstractGiftModel GetFirstGiftModel()
        {
            if (Gifts.Count == 0)
            {
                return null;
            }
            else
            {
                return this.Gifts[0];
            }
        }

        public override string ToString()
        {
            string giftsString = string.Empty;
            Gifts.ForEach(delegate (AbstractGiftModel gift) {
                // Each gift is prefixed with a comma, so two gifts print as "[GiftsModel: Gifts=,
                // a, b]".
                giftsString += ", " + gift.ToString();
            });
            return string.Format("[GiftsModel: Gifts={0}]", giftsString);
        }
    }
}
