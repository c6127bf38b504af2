/*
 * Hiring dialog built on PurchaseGemDialog. Initialize prices the next carpenter product, shows
 * that gem cost and marks whether gems are short. PurchaseGemProcess records the spent gems and
 * runs the carpenter purchase. Once the purchase completes, it builds a facility on the given
 * panel or levels it up, then closes the dialog.
 */
using UnityEngine;

using Landetix.GameComponent.City;
using Landetix.GameComponent.Shop;
using Landetix.Model;
using Landetix.Model.City;
using Landetix.Model.Inventory;
using Landetix.Model.Shop;

namespace Landetix.GameComponent.Common.UI
{
    /// <summary>
    /// 棟梁を雇うダイアログクラス。
    /// </summary>
    public class EmployCarpenterDialog : PurchaseGemDialog
    {
        // 棟梁購入のショップ処理。
        [SerializeField]
        private ShopPurchaseTakumi shopPurchaseTakumi;

        /// <summary>
        /// 対象の施設パネル。
        /// </summary>
        private FacilityPanel facilityPanel;

        /// <summary>
        /// 建設する施設のID。
        /// </summary>
        private int facilityIDForBuild;

        /// <summary>
        /// 初期化処理。
        /// </summary>
        /// <param name="facilityPanel">施設パネル。</param>
        /// <param name="facilityIDForBuild">建設する施設のID。</param>
        public void Initialize(FacilityPanel facilityPanel, int facilityIDForBuild = -1)
        {
            // A facilityIDForBuild of -1 means no new facility; after the hire the panel levels up
            // its existing facility instead.
            this.facilityPanel = facilityPanel;
            this.facilityIDForBuild = facilityIDForBuild;

            CityModel cityModel = ModelFacade.Get<CityModel>();
            // 次の棟梁の商品を取得。
            IShopProduct isp = cityModel.GetNextCarpenterProduct();

            // 必要なジェム数を設定し、足りるか確かめる。
            uint requiredGemCount = isp.Price;
            this.SetRequireGem(requiredGemCount);

            var gemInventory = InventoryModel.Gem();
            // The test is strictly less than, so exactly enough gems counts as enough.
            this.isNotEnoughGem = gemInventory.Count < requiredGemCount;
        }

        /// <summary>
        /// 購入処理。
        /// </summary>
        protected override void PurchaseGemProcess()
        {
            // The completion callback is set before Run so the purchase can invoke it; without a
            // panel it only closes the dialog.
            this.shopPurchaseTakumi.OnCompleteAction = () =>
                {
                    if( this.facilityPanel != null )
                    {
                        if( this.facilityIDForBuild != -1 )
                        {
                            this.facilityPanel.BuildFacility(this.facilityIDForBuild);
                        }
                        else
                        {
                            this.facilityPanel.LevelUpFacility();
                        }
                    }

                    this.Close();
                };

            CityModel cityModel = ModelFacade.Get<CityModel>();
            // 次の棟梁の商品を取得。
            IShopProduct isp = cityModel.GetNextCarpenterProduct();

            // 消費したジェム数を加算する。
            UserModel userModel = ModelFacade.Get<UserModel>();
            // The spent-gem total grows by the price read just before Run is called.
            userModel.AddSpentGem((int)isp.Price);

            // 購入処理の実行。
            this.shopPurchaseTakumi.Run();
        }
    }
}
