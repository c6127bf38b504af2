/*
 * Adds an amount line and a sale-period line to an item shop banner when its product is of a
 * composite item type. Rebuild runs the base rebuild first. It then requires the product to be a
 * composite product with exactly two sub-products and fills both labels from it.
 */
using UnityEngine;
using Landetix.Model;
using Landetix.Model.Shop;

namespace Landetix.GameComponent.Shop {
    [RequireComponent (typeof (UIWidget))]
    public class ItemShopCompositeProductBanner : ItemShopProductBanner {
        #region Serialize

        [SerializeField]
        private UILabel amountLabel;

        [SerializeField]
        private UILabel periodLabel;
        #endregion

        #region IShopDisplay implementation
        public override void Rebuild ()
        {
            base.Rebuild ();
            var product = this.Product;
            // Non-composite item types keep only what the base rebuild shows.
            if(ShopModelUtility.IsCompositeProduct(product.ItemType)) {
                ShopProductCompositeProduct shopProduct = product as ShopProductCompositeProduct;
                if(shopProduct == null || shopProduct.ShopProducts.Count != 2) {
                    throw new System.Exception("ShopProduct is Not ShopProductCompositeProduct");
                }
                this.amountLabel.text = GetAmountString(shopProduct);
                this.periodLabel.text = GetPeriodString(shopProduct);
            }

        }

        #endregion
        /// <summary>
        /// A LimitCount of uint.MaxValue gives an empty amount; otherwise the limit and the
        /// remaining stock are passed to the localized format in that order.
        /// </summary>
        private string GetAmountString(ShopProductCompositeProduct shopProduct) {
            uint limitCount = shopProduct.LimitCount;
            uint stockCount = shopProduct.Rest;
            if (limitCount == uint.MaxValue)
            {
                return string.Empty;
            }
            else
            {
                return TeldaRel.Localize.Text.Get("shop.composite_item.amount_format", new object[]{limitCount, stockCount});
            }
        }
        /// <summary>
        /// Converts the open and close Unix times to local time and formats each as month/day
        /// hour:minute. The hour is padded with a space to two characters and the minute with a
        /// zero, so hour 9 and minute 5 become " 9:05".
        /// </summary>
        private string GetPeriodString(ShopProductCompositeProduct compShopProduct) {
            var openUnixTime = DateUtil.UnixTimeToLocalDateTime(compShopProduct.OpenedAt);
            var closedUnixTime = DateUtil.UnixTimeToLocalDateTime(compShopProduct.ClosedAt);
            var openUnixTimeString = string.Format("{0}/{1} {2,2}:{3:D2}", new object[]{openUnixTime.Month, openUnixTime.Day, openUnixTime.Hour, openUnixTime.Minute});
            var closedUnixTimeString = string.Format("{0}/{1} {2,2}:{3:D2}", new object[]{closedUnixTime.Month, closedUnixTime.Day, closedUnixTime.Hour, closedUnixTime.Minute});
            return TeldaRel.Localize.Text.Get("shop.composite_item.period_format", new object[]{openUnixTimeString, closedUnixTimeString});
        }
    }
}
