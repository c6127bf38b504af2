/*
 * Builds the confirmation dialog shown before a gacha draw, choosing texts, icons and buttons from
 * the banner's currency and product type and from whether the player holds enough of that
 * currency. Init must run first: it stores the banner, price, draw count and product label, reads
 * the held amount through UpdatePossession, then fills title, message, icons and buttons, which
 * all read those stored fields. Each button handler disables the buttons, closes the dialog and
 * fires one of three event lists a single time. The tutorial director is notified on open and on
 * the draw click.
 */
using System;
using Landetix.Dao.MasterData;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Tutorial;
using Landetix.Model;
using Landetix.Model.Gacha;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.Gacha
{
    public class GachaTopConfirmPopup : GameDialogBase
    {
        [UnityEngine.SerializeField]
        private UILabel title;
        [UnityEngine.SerializeField]
        private UILabel message;
        [UnityEngine.SerializeField]
        private UILabel possession;
        
        [UnityEngine.SerializeField]
        private UISprite currencyIconSprite;
        [UnityEngine.SerializeField]
        private UITexture currencyIconTexture;
        [UnityEngine.SerializeField]
        private UISprite ticketIconSprite;
        [UnityEngine.SerializeField]
        private UITexture ticketIconTexture;

        [UnityEngine.SerializeField]
        private UnityEngine.GameObject[] purchaseIcon;
        [UnityEngine.SerializeField]
        private UILabel[] purchaseCurrency;

        [UnityEngine.SerializeField]
        private UnityEngine.GameObject yesButton;
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject noButton;
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject toShopButton;
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject confirmButton;
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject lawButton;

        /// <summary>
        /// The banner's CurrencyType, ProductType and TicketGroupID drive every text, icon and
        /// button choice below.
        /// </summary>
        private GachaPortalBannerMasterEntry portalBannerEntry;
        /// <summary>
        /// These four tables are indexed by the integer value of CurrencyType, so their entry order
        /// must follow that enum, and a value past the array length throws
        /// IndexOutOfRangeException. The entry picked by CurrencyType.BoxGachaTicket also serves as
        /// the title for any Box banner, whatever its currency.
        /// </summary>
        private string[] titleTextKey = { "gacha.gold_gacha", "gacha.gem_gacha", "gacha.ticket_gacha", "gacha.box_gacha", "gacha.ticket_gacha" };
        /// <summary>
        /// Title keys for the short case; chosen by currency alone, with no product-type check.
        /// </summary>
        private string[] titleNotEnoughTextKey = { "not_enough_gold", "not_enough_gem", "not_enough_ticket", "not_enough_ticket", "not_enough_ticket" };
        /// <summary>
        /// Message keys for the short case; Box banners always use the entry at
        /// CurrencyType.BoxGachaTicket and pass the currency name as a format argument.
        /// </summary>
        private string[] titleNotEnoughMsgTextKey = { "gacha.not_enough_gold", "gacha.not_enough_gem", "gacha.not_enough_ticket", "gacha.not_enough_box", "gacha.not_enough_ticket" };
        /// <summary>
        /// Currency display names, used as an argument in both the draw message and the box
        /// shortage message.
        /// </summary>
        private string[] currencyNameTextKey = { "gold", "gem", "ticket", "ticket", "ticket" };
        /// <summary>
        /// Set once in Init from possession &gt;= price; SetTitle, SetMessage and SetButtonLayout
        /// all branch on it, so it must be computed before they run.
        /// </summary>
        private bool isEnoughCurrency;
        private uint gachaPrice;
        /// <summary>
        /// Number of draws, shown only inside the draw message as red text.
        /// </summary>
        private uint purchaseTimes;
        /// <summary>
        /// Selects which ticket rarity and ticket inventory UpdatePossession and SetCurrencyIcon
        /// look up.
        /// </summary>
        private ProductLabel productLabel;

        private GachaModel gachaModel;

        /// <summary>
        /// Each list runs at most once: its handler invokes it and then sets it to null, and the
        /// null checks guard later calls.
        /// </summary>
        public event System.Action OnYesButtonClickAction = () => { };
        public event System.Action OnNoButtonClickAction = () => { };
        public event System.Action OnToShopButtonClickAction = () => { };

        protected override void OnOpen()
        {
            base.OnOpen();
            // Lets the tutorial flow advance when the dialog appears; no callback is passed.
            TeldaRel.Singleton<TutorialDirector>.Instance.TryProgress(TutorialFlowTrigger.OnGachaConfirmShowDialog, null);
        }

        public override void Back()
        {
            // The back action behaves exactly like No: buttons off, dialog closed, No subscribers
            // notified.
            OnNoButtonClick();
        }

        public void Init(GachaPortalBannerMasterEntry bannerEntry, uint gachaPrice, uint purchaseTimes, ProductLabel productLabel)
        {
            this.portalBannerEntry = bannerEntry;
            this.gachaPrice = gachaPrice;
            this.purchaseTimes = purchaseTimes;
            this.productLabel = productLabel;

            // The model must be fetched before UpdatePossession, which uses it for ticket lookups.
            this.gachaModel = ModelFacade.Get<GachaModel>();

            uint possessionCurrency = UpdatePossession();
            // The comparison is inclusive: holding 300 against a price of 300 counts as enough,
            // while 299 does not.
            isEnoughCurrency = (possessionCurrency >= this.gachaPrice);

            SetTitle();
            SetMessage();
            // All four icon objects are switched off first because SetCurrencyIcon only switches
            // on the ones it needs.
            currencyIconSprite.gameObject.SetActive(false);
            currencyIconTexture.gameObject.SetActive(false);
            ticketIconSprite.gameObject.SetActive(false);
            ticketIconTexture.gameObject.SetActive(false);
            SetCurrencyIcon();
            SetPurchaseIcon();
            SetButtonLayout();

            //チュートリアルハイライトの登録
            TeldaRel.Singleton<Landetix.GameComponent.Tutorial.TutorialDirector>.Instance.RegisterNGUIMaskedGameObject(
                TouchMaskDataHolder.TutorialMaskID.GachaConfirmButtonSelection,
                yesButton);
        }

        /// <summary>
        /// Non-ticket currencies get a sprite named from the currency. Regular tickets on Normal
        /// banners get a sprite chosen by the rarity tied to productLabel, set on both sprites.
        /// Time-limited tickets and Box banners load textures from the resource cache, with a mask
        /// texture bound to the material's _MaskTex property. A ticket currency on any other
        /// product type leaves every icon off.
        /// </summary>
        private void SetCurrencyIcon()
        {
            if (portalBannerEntry.CurrencyType != CurrencyType.Ticket &&
                portalBannerEntry.CurrencyType != CurrencyType.BoxGachaTicket &&
                portalBannerEntry.CurrencyType != CurrencyType.TimeLimitedTicket)
            {
                currencyIconSprite.gameObject.SetActive(true);
                currencyIconSprite.spriteName = GachaUITools.CurrencySpriteName(portalBannerEntry.CurrencyType);
            }
            else
            {
                if(portalBannerEntry.ProductType == ProductType.Normal)
                {
                    if (portalBannerEntry.CurrencyType != CurrencyType.TimeLimitedTicket)
                    {
                        uint rarity = this.gachaModel.GetTicketRarityByProductLabel(productLabel);

                        var ticketSpriteName = GachaUITools.TicketSpriteName(rarity);
                        currencyIconSprite.gameObject.SetActive(true);
                        currencyIconSprite.spriteName = ticketSpriteName;
                        ticketIconSprite.gameObject.SetActive(true);
                        ticketIconSprite.spriteName = ticketSpriteName;
                    }
                    else
                    {
                        uint rarity = this.gachaModel.GetTicketRarityByProductLabel(productLabel);
                        // Rarity plus the banner's TicketGroupID pick the time-limited ticket
                        // entry whose thumbnail paths are loaded.
                        InventoryItemTimeLimitedGachaTicket ticketInventory = InventoryModel.TimeLimitedGachaTicket(portalBannerEntry.TicketGroupID, rarity);
                        var ticketTexture = TeldaRel.Singleton<Landetix.GameComponent.Common.CachedResourceManager>.Instance.ResourceCache.GetResource<UnityEngine.Texture>(ticketInventory.SmallThumbnailImagePath);
                        var ticketMaskTexture = TeldaRel.Singleton<Landetix.GameComponent.Common.CachedResourceManager>.Instance.ResourceCache.GetResource<UnityEngine.Texture>(ticketInventory.SmallThumbnailImageMaskPath);
                        currencyIconTexture.gameObject.SetActive(true);
                        currencyIconTexture.mainTexture = ticketTexture;
                        // Both icons receive the same texture and mask pair.
                        currencyIconTexture.material.SetTexture("_MaskTex", ticketMaskTexture);

                        ticketIconTexture.gameObject.SetActive(true);
                        ticketIconTexture.mainTexture = ticketTexture;
                        ticketIconTexture.material.SetTexture("_MaskTex", ticketMaskTexture);
                    }
                }
                else if(portalBannerEntry.ProductType == ProductType.Box)
                {
                    // Box banners always show the box ticket artwork, whichever ticket currency
                    // the banner names.
                    InventoryItemBoxGachaTicket boxTicketInventory = InventoryModel.BoxGachaTicket();
                    var boxTicketTexture = TeldaRel.Singleton<Landetix.GameComponent.Common.CachedResourceManager>.Instance.ResourceCache.GetResource<UnityEngine.Texture>(boxTicketInventory.SmallThumbnailImagePath);
                    var boxTicketMaskTexture = TeldaRel.Singleton<Landetix.GameComponent.Common.CachedResourceManager>.Instance.ResourceCache.GetResource<UnityEngine.Texture>(boxTicketInventory.SmallThumbnailImageMaskPath);
                    currencyIconTexture.gameObject.SetActive(true);
                    currencyIconTexture.mainTexture = boxTicketTexture;
                    currencyIconTexture.material.SetTexture("_MaskTex", boxTicketMaskTexture);

                    ticketIconTexture.gameObject.SetActive(true);
                    ticketIconTexture.mainTexture = boxTicketTexture;
                    ticketIconTexture.material.SetTexture("_MaskTex", boxTicketMaskTexture);
                }
            }
        }

        /// <summary>
        /// With enough currency, Normal banners take the title by currency, Box banners always take
        /// the box title, and other product types leave the title unchanged. When the player is
        /// short, the title follows the currency alone.
        /// </summary>
        private void SetTitle()
        {
            if (isEnoughCurrency)
            {
                if (portalBannerEntry.ProductType == ProductType.Normal)
                {
                    title.text = TeldaRel.Localize.Text.Get(titleTextKey[(int)portalBannerEntry.CurrencyType]);
                }
                else if (portalBannerEntry.ProductType == ProductType.Box)
                {
                    title.text = TeldaRel.Localize.Text.Get(titleTextKey[(int)CurrencyType.BoxGachaTicket]);
                }
            }
            else
            {
                title.text = TeldaRel.Localize.Text.Get(titleNotEnoughTextKey[(int)portalBannerEntry.CurrencyType]);
            }
        }

        private void SetMessage()
        {
            string messageText = string.Empty;

            if (isEnoughCurrency)
            {
                string currencyText = TeldaRel.Localize.Text.Get(currencyNameTextKey[(int)portalBannerEntry.CurrencyType]);
                string doublePointButtonText = TeldaRel.Localize.Text.Get(titleTextKey[(int)portalBannerEntry.CurrencyType]);

                // NGUI colour markup: the wrapped text is drawn red and [-] ends the colour.
                string redTimesText = "[FF0000]{0}[-]";
                // For purchaseTimes 10, the localized times text for 10 is placed inside the red
                // tag.
                string times = string.Format(redTimesText, TeldaRel.Localize.Text.Get("number.with_times", purchaseTimes));

                if (portalBannerEntry.ProductType == ProductType.Box)
                {
                    doublePointButtonText = TeldaRel.Localize.Text.Get(titleTextKey[(int)CurrencyType.BoxGachaTicket]);
                }

                // The arguments fill the do_gacha template in this order: currency name, gacha
                // name, red count.
                messageText = TeldaRel.Localize.Text.Get("gacha.do_gacha", currencyText, doublePointButtonText, times);
            }
            else if (portalBannerEntry.ProductType == ProductType.Normal)
            {
                messageText = TeldaRel.Localize.Text.Get(titleNotEnoughMsgTextKey[(int)portalBannerEntry.CurrencyType]);
            }
            else if (portalBannerEntry.ProductType == Dao.MasterData.ProductType.Box)
            {
                // The currency name is passed in so the box shortage text can name it.
                messageText = TeldaRel.Localize.Text.Get(titleNotEnoughMsgTextKey[(int)CurrencyType.BoxGachaTicket], TeldaRel.Localize.Text.Get(currencyNameTextKey[(int)portalBannerEntry.CurrencyType]));
            }

            message.text = messageText;
        }

        /// <summary>
        /// Only the slot for the banner's currency is turned on, and the price appears as a plain
        /// number. purchaseIcon and purchaseCurrency need an entry for every currency value used.
        /// </summary>
        private void SetPurchaseIcon()
        {
            purchaseIcon[(int)portalBannerEntry.CurrencyType].SetActive(true);
            purchaseCurrency[(int)portalBannerEntry.CurrencyType].text = gachaPrice.ToString();
        }

        /// <summary>
        /// This only activates buttons and never hides any. Gem banners get Yes and No when
        /// affordable, or No and To Shop when short, plus the law button in both cases. The other
        /// listed currencies get Yes and No when affordable, or only Confirm when short. Unlisted
        /// currencies get no button from here.
        /// </summary>
        private void SetButtonLayout()
        {
            switch (portalBannerEntry.CurrencyType)
            {
                case CurrencyType.Gem:
                    if(isEnoughCurrency)
                    {
                        noButton.SetActive(true);
                        yesButton.SetActive(true);
                    }
                    else
                    {
                        noButton.SetActive(true);
                        toShopButton.SetActive(true);
                    }

                    lawButton.SetActive(true);
                    break;
                case CurrencyType.Gold:
                case CurrencyType.Ticket:
                case CurrencyType.BoxGachaTicket:
                case CurrencyType.TimeLimitedTicket:
                    if (isEnoughCurrency)
                    {
                        noButton.SetActive(true);
                        yesButton.SetActive(true);
                    }
                    else
                    {
                        confirmButton.SetActive(true);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads the held amount of the banner's currency, writes it to the possession label and
        /// returns it for Init's affordability check. Regular tickets are counted only on Normal
        /// banners and give 0 when no inventory matches productLabel, so a Ticket banner of another
        /// product type reads as 0. Unlisted currencies also give 0.
        /// </summary>
        public uint UpdatePossession()
        {
            uint count = 0;

            switch (portalBannerEntry.CurrencyType)
            {
                case CurrencyType.Gem:
                    InventoryItemGem ownGem = InventoryModel.Gem();
                    count = ownGem.Count;
                    break;
                case CurrencyType.Gold:
                    InventoryItemGold ownGold = InventoryModel.Gold();
                    count = ownGold.Count;
                    break;
                case CurrencyType.Ticket:
                    if(portalBannerEntry.ProductType == ProductType.Normal)
                    {
                        InventoryItemGachaTicket ownTicket = gachaModel.GetTicketInventoryByProductLabel(productLabel);
                        if(ownTicket != null)
                        {
                            count = ownTicket.Count;
                        }
                    }
                    break;
                case CurrencyType.BoxGachaTicket:
                    InventoryItemBoxGachaTicket ownBoxTicket = InventoryModel.BoxGachaTicket();
                    count = ownBoxTicket.Count;
                    break;
                case CurrencyType.TimeLimitedTicket:
                    var ticketRarity = this.gachaModel.GetTicketRarityByProductLabel(productLabel);
                    var timeLimitedGachaTicket = InventoryModel.TimeLimitedGachaTicket(portalBannerEntry.TicketGroupID, ticketRarity);
                    count = timeLimitedGachaTicket.Count;
                    break;
                default:
                    break;
            }

            // Non-ticket amounts use the quantity format, and ticket amounts use the paper-count
            // format.
            if (portalBannerEntry.CurrencyType != CurrencyType.Ticket && 
                portalBannerEntry.CurrencyType != CurrencyType.BoxGachaTicket &&
                portalBannerEntry.CurrencyType != CurrencyType.TimeLimitedTicket)
            {
                possession.text = TeldaRel.Localize.Text.Get("quantity", count);
            }
            else
            {
                possession.text = TeldaRel.Localize.Text.Get("number.with_paper", count);
            }
            return count;
        }

        public void OnYesButtonClick()
        {
            // Buttons go off at once so the draw cannot be requested twice. Closing and notifying
            // the Yes subscribers are wrapped in a callback that is passed to the tutorial
            // director's TryProgress rather than run here.
            DiableAllButtons();
            TeldaRel.Singleton<DeALAudio>.Instance.Play("GachaTopSE", "Okay", null);

            System.Action drawGachaCallback = () =>
            {
                Debug.Log("drawGachaCallback Start");
                Close();

                // The null check and the reset keep the Yes subscribers to one run even if the
                // callback is invoked again.
                if (OnYesButtonClickAction != null)
                {
                    OnYesButtonClickAction();

                    OnYesButtonClickAction = null;
                }
            };

            //チュートリアルのドロー後処理進行
            TeldaRel.Singleton<TutorialDirector>.Instance.TryProgress(TutorialFlowTrigger.OnGachaConfirmClickDrawButton, drawGachaCallback);
        }

        public void OnNoButtonClick()
        {
            // Disabling before closing stops another button handler from firing while the dialog
            // closes.
            DiableAllButtons();
            Close();

            if (OnNoButtonClickAction != null)
            {
                OnNoButtonClickAction();

                OnNoButtonClickAction = null;
            }
        }

        public void OnToShopButtonClick()
        {
            DiableAllButtons();
            Close();

            if (OnToShopButtonClickAction != null)
            {
                OnToShopButtonClickAction();

                OnToShopButtonClickAction = null;
            }
        }

        /// <summary>
        /// Confirm is shown only when a non-gem currency is short. It ends the dialog the same way
        /// as No, so the No subscribers are the ones notified.
        /// </summary>
        public void OnConfirmButtonClick()
        {
            DiableAllButtons();
            OnNoButtonClick();
        }

        /// <summary>
        /// Each of these four objects must carry a UIButton component for GetComponent to return
        /// one. The law button is not included.
        /// </summary>
        public void DiableAllButtons()
        {
            yesButton.GetComponent<UIButton>().isEnabled = false;
            noButton.GetComponent<UIButton>().isEnabled = false;
            toShopButton.GetComponent<UIButton>().isEnabled = false;
            confirmButton.GetComponent<UIButton>().isEnabled = false;
        }
    }
}
