/*
 * Holds an ordered list of gift bundles, such as achievement prize groups and plain gift lists,
 * and acts on all of them at once by flattening their gifts, giving each bundle in turn and
 * printing them. GiftBundleListModelBuilder fills it.
 */
namespace Landetix.Model.Item
{
    using TeldaRel;
    using TeldaRel.Transaction;
    using Landetix.Dao.MutableDao;
    using Landetix.GameComponent;
    using Landetix.Model.Inventory;
    using System.Collections.Generic;

    public class GiftBundleListModel
    {
        private List<IGiftBundleModel> listGiftBundleModel;

        /// <summary>
        /// The caller's list is kept by reference, so later changes to that list show up here.
        /// </summary>
        public GiftBundleListModel(List<IGiftBundleModel> listGiftBundleModel)
        {
            this.listGiftBundleModel = listGiftBundleModel;
        }

        public GiftBundleListModel()
        {
            this.listGiftBundleModel = new List<IGiftBundleModel>();
        }

        public void Add(IGiftBundleModel giftBundleModel)
        {
            this.listGiftBundleModel.Add(giftBundleModel);
        }

        public List<AbstractGiftModel> GetGiftList()
        {
            List<AbstractGiftModel> giftModeList = new List<AbstractGiftModel>();
            // Gifts come out bundle by bundle, in bundle order.
            this.listGiftBundleModel.ForEach(delegate (IGiftBundleModel bundle) {
                giftModeList.AddRange(bundle.GetGiftList());
            });
            return giftModeList;
        }

        public AbstractGiftModel GetFirstGiftModel()
        {
            if (this.listGiftBundleModel.Count == 0)
            {
                return null;
            }
            else if (this.listGiftBundleModel.Count > 1)
            {
                global::Debug.LogWarning("this gift bundle has GiftModel and Achievement!!FirstGiftModel is not exactly specified.");
            }

            return this.listGiftBundleModel[0].GetFirstGiftModel();
        }

        public void Give()
        {
            // Each bundle gives its own gifts, and an achievement bundle also claims its key after
            // giving.
            this.listGiftBundleModel.ForEach(delegate (IGiftBundleModel bundle) {
                bundle.Give();
            });
        }

        public override string ToString()
        {
            string listString = string.Empty;
            this.listGiftBundleModel.ForEach(delegate (IGiftBundleModel bundle) {
                listString = listString + "IGiftBundleModel:" + bundle.ToString();
            });
            return listString;
        }
    }
}
