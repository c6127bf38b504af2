/*
 * Shows one present-box reward. Setting PresentData resets the image objects and labels, then
 * turns on one image chosen from the item's currency ID and fills in the item name and amount.
 * Start only loads the background and ribbon textures from the resource cache.
 */
using UnityEngine;

using TeldaRel.Localize;

using Landetix.Dao.MasterData;
using Landetix.Dao.MutableDao;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.City
{
	public class CityLoginBonusPopup : GameDialogBase
    {
        #region Inspector.
        [SerializeField]
        GameObject GoldSingleImage;

        [SerializeField]
        GameObject GoldManyImage;

        [SerializeField]
        GameObject JewelImage;

        [SerializeField]
        GameObject OtherItemImage;

        [SerializeField]
        UILabel ItemNameLabel;

        [SerializeField]
        UILabel AmountLabel;

        /// <summary>
        /// 背景のテクスチャ
        /// </summary>
        [SerializeField]
        UITexture backgroundTexture;

        /// <summary>
        /// タイトル用リボンテクスチャ
        /// </summary>
        [SerializeField]
        UITexture titleRibbonTexture;
        #endregion

        #region Fields.
        /// <summary>
        /// プレゼント報酬
        /// </summary>
        Landetix.Dao.MutableDao.UserPresentBoxEntry presentData;

        /// <summary>
        /// 画像表示を切り替える、金貨の金額の目安.
        /// </summary>
        readonly int goldAmountMany = 10;
        #endregion

        #region Properties.
        /// <summary>
        /// Gets or sets プレゼント受取データ
        /// </summary>
        public Landetix.Dao.MutableDao.UserPresentBoxEntry PresentData
        {
            get { return this.presentData; }
            set
            {
                this.presentData = value;
                // Setting the property fills in the UI at once, so value must not be null.
                // ItemValue is the value used to pick the image, and ItemCount is used as the
                // amount.
                this.SetData((int)this.presentData.ItemValue, (int)this.presentData.ItemCount);
            }
        }
        #endregion

        #region Runtime callbacks.
        /// <summary>
        /// Startメソッド
        /// </summary>
        void Start()
        {
            LoadAssets();
        }
        #endregion

        private void LoadAssets()
        {
            // 背景とリボン画像
            string BGPath = Library.Resource.Path.Common.PopupBGPath(Library.Resource.Path.Common.EPopupBG.TywSmallLayout0);
            string RibbonPath = Library.Resource.Path.City.TrueColorPath("ribbon");
            backgroundTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(BGPath);
            titleRibbonTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(RibbonPath);
        }

        private void SetData(int itemType, int itemAmount)
        {
            ResetData();

            // Turns the present's name, value and type into an inventory type. Character items are
            // looked up with their specific ItemValue, and all other items are looked up by type
            // alone.
            InventoryItemType inventoryType = InventoryItemType.Convert(PresentData.ItemName, PresentData.ItemValue, PresentData.ItemType);
            IItem itemData;
            if(inventoryType.MasterDataName == "CharacterMaster")
            {
                itemData = InventoryDataModel.GetItemData<CharacterItemData>(inventoryType, PresentData.ItemValue);
            }
            else
            {
                itemData = InventoryDataModel.GetItemData(inventoryType);
            }

            // itemType is the present's ItemValue read as a currency ID. For gold, amounts below
            // goldAmountMany show the single-coin image: 9 gives the single image, and 10 or more
            // gives the pile.
            switch ((TransactionObject.CurrencyID)itemType)
            {
                case TransactionObject.CurrencyID.Gold:
                    if (itemAmount < this.goldAmountMany)
                    {
                        GoldSingleImage.SetActive(true);
                    }
                    else
                    {
                        GoldManyImage.SetActive(true);
                    }
                    break;

                case TransactionObject.CurrencyID.Gem:
                    JewelImage.SetActive(true);
                    break;

                // Any other ID shows the generic image, with its material swapped for the item's
                // thumbnail.
                default:
                    OtherItemImage.SetActive(true);
                    UITexture otherItemImage = this.OtherItemImage.GetComponent<UITexture>();
                    // ReplaceMaterial copies the material before applying the thumbnail, so other
                    // widgets that share the original material are not changed.
                    otherItemImage.material = this.ReplaceMaterial(otherItemImage.material, itemData.ThumbnailImagePath);
                    break;
            }
            // The name comes from the looked-up item data in every case, including gold and gems.
            ItemNameLabel.text = itemData.ItemName;
            AmountLabel.text = itemAmount.ToString();
        }

        private void ResetData()
        {
            // All four images are hidden first, so only the one turned on by the switch is visible
            // after a second SetData call.
            GoldSingleImage.SetActive(false);
            GoldManyImage.SetActive(false);
            JewelImage.SetActive(false);
            OtherItemImage.SetActive(false);

            ItemNameLabel.text = string.Empty;
            // Placeholder amount that is shown until SetData writes the real count.
            AmountLabel.text = "00";
        }

        private Material ReplaceMaterial(Material mat, string thumbnailPath)
        {
            return UIMisc.SetThumbnailTextures(new Material(mat), thumbnailPath);
        }
    }
}
