/*
 * Product banner that runs the base rebuild, then shows the stamina recovery amount for
 * stamina-recovery products and hides that number for any other product.
 */
using Landetix.Model.Shop;
using UnityEngine;

namespace Landetix.GameComponent.Shop
{
    public class ShopStaminaProductBanner : ShopProductBanner
    {
        [SerializeField]
        private Landetix.GameComponent.Common.UI.UINumber recoverNumberLabel;

        protected override void Rebuild()
        {
            Debug.Log ("Rebuild!!!");
            base.Rebuild();

            // Without an assigned label, the banner shows or hides no extra number.
            if (this.recoverNumberLabel != null)
            {
                ShopProductStaminaRecovery product = Product as ShopProductStaminaRecovery;

                if (product != null)
                {
                    this.recoverNumberLabel.gameObject.SetActive(true);
                    this.recoverNumberLabel.Number = product.RecoveryAmount;
                }
                else
                {
                    this.recoverNumberLabel.gameObject.SetActive(false);
                }
            }
        }
    }
}
