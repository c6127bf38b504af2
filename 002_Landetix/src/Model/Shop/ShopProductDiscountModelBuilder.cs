/*
 * Picks the discounted gem products and groups them under the active discount master entries,
 * producing one ShopProductDiscountModel per entry that has at least one displayable product.
 * Products are filtered first, so the discount master is never read when no product is flagged as
 * a discount. Entries are then filtered, ordered and matched to products by ShopProductDiscountID.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Shop
{
    public class ShopProductDiscountModelBuilder
    {
        public static List<ShopProductDiscountModel> BuildByGemProducts(IList<IShopProduct> gemProducts)
        {
            List<ShopProductDiscountModel> result = new List<ShopProductDiscountModel>();

            // Only ShopProductGem items with IsDiscount true are kept and other IShopProduct types
            // are skipped, which is why the FindAll lambda below can cast to ShopProductGem
            // without checking.
            List<IShopProduct> discountProducts = new List<IShopProduct>();
            foreach (IShopProduct shopProduct in gemProducts)
            {
                ShopProductGem product = shopProduct as ShopProductGem;
                if (product != null && product.IsDiscount == true)
                {
                    discountProducts.Add(product);
                }
            }

            if (discountProducts.Count == 0)
            {
                return result;
            }

            List<ShopProductDiscountMasterEntry> discountEntries = new List<ShopProductDiscountMasterEntry>();
            if (gemProducts.Count > 0)
            {
                ShopProductDiscountMaster shopProductDiscountMaster = TeldaRel.Transaction.Dao.GetInstance<ShopProductDiscountMaster>();
                if (shopProductDiscountMaster != null)
                {
                    // An entry is kept only if it is enabled, has ShopProductType 0 and is
                    // accepted by ShopModelUtility.IsEnablePeriod; a missing master leaves the
                    // list empty, and the method then returns an empty result.
                    foreach (ShopProductDiscountMasterEntry discountEntry in shopProductDiscountMaster.Entries<ShopProductDiscountMasterEntry>())
                    {
                        if (discountEntry.IsEnable == false)
                        {
                            continue;
                        }
                        if (discountEntry.ShopProductType != 0)
                        {
                            continue;
                        }
                        if (ShopModelUtility.IsEnablePeriod(discountEntry) == true)
                        {
                            discountEntries.Add(discountEntry);
                        }
                    }
                }
            }

            if (discountEntries.Count > 0)
            {
                // Orders by DisplayOrder, and by ShopDiscountType on ties: entries with orders 2,
                // 1, 1 and types 0, 5, 3 come out as (1,3), (1,5), (2,0).
                discountEntries.Sort((a, b) =>
                {
                    if (a.DisplayOrder != b.DisplayOrder)
                    {
                        return a.DisplayOrder.CompareTo(b.DisplayOrder);
                    }
                    else
                    {
                        return a.ShopDiscountType.CompareTo(b.ShopDiscountType);
                    }
                });

                foreach (ShopProductDiscountMasterEntry discountEntry in discountEntries)
                {
                    uint discountEntryID = discountEntry.ID;
                    List<IShopProduct> discountEntryProducts = discountProducts.FindAll((obj) => ((ShopProductGem)obj).ShopProductDiscountID == discountEntryID);
                    if (discountEntryProducts.Count > 0)
                    {
                        // The group is kept only if at least one member is Available or
                        // LimitedInEditor, but every member of the group goes into the model,
                        // unavailable ones included.
                        IShopProduct preferredDisplayProduct = discountEntryProducts.Find((shopProduct) => {
                            return shopProduct.Availability == ShopProductAvailability.Available ||
                                shopProduct.Availability == ShopProductAvailability.LimitedInEditor;
                        });

                        if (preferredDisplayProduct != null)
                        {
                            // Products inside a group are ordered by ascending Count.
                            discountEntryProducts.Sort((a, b) => { return (int)a.Count - (int)b.Count; });
                            result.Add(new ShopProductDiscountModel(discountEntry, discountEntryProducts));
                        }
                    }
                }
            }

            return result; //Note: Dont’t return null list.
        }
    }
}
