/*
 * Drives the row of purchase buttons on the gacha top screen for the selected portal banner. It
 * picks which prefab button variant to show from the banner's product type, currency and product
 * labels, then fills in prices, messages, ticket counts and the gold gauge. A nested state machine
 * sets the order of work. In rebuilds the class-to-label cache and the button content, animates in
 * and moves to Wait. Switch animates out and re-enters In with the banner set by SwitchSceneType.
 * Out animates out and marks the object closed. Click handlers reach GachaTopCtrl.OpenConfirmPopup
 * only in Wait and only when the character inventory is not over capacity.
 */
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Tutorial;
using Landetix.Model;
using Landetix.Model.Gacha;
using Landetix.Model.Inventory;
using System;
using System.Collections.Generic;
using UnityEngine;
 
namespace Landetix.GameComponent.Gacha
{
    /// <summary>
    /// stateList, stateMachine, ChangeState, IsCurrentState and isClosed are not declared here, so
    /// they come from the generic base. Initialize() must run before any ChangeState call so that
    /// the states and the machine exist.
    /// </summary>
    public class GachaTopButtonSet : GachaStateMachineObjectBase<GachaTopButtonSet, GachaTopButtonSet.State>, IGachaTopObject
    {
        // ボタン表示タイプ
        private enum ButtonType
        {
            /// <summary>
            /// These values are used as indexes into goldGachaButton and gemGachaButton, so their
            /// order must match the serialized array entries. For example, Discount is 7 and
            /// selects gemGachaButton[7], and OneDiscountTenNormal is 8.
            /// </summary>
            First  = 0, // 1
            Normal, // 1
            Fluctuations, // 2
            OneDiscount, // 1
            TenDiscount, // 1
            OneNormal, // 2
            TenNormal, // 2
            Discount, // 2
            OneDiscountTenNormal, // 2
            OneNormalTenDiscount, // 2
        }

        /// <summary>
        /// 金ガチャボタンの種類
        /// 追加する時はPrefabも編集しないと表示されないので注意
        /// </summary>
        private enum GoldNormalButtonType
        {
            /// <summary>
            /// OneLot (0) and BundleLot (1) index goldNormalGachaButton and
            /// goldNormalGachaButtonPos. They also index the two price slots filled in the
            /// GoldNormal case.
            /// </summary>
            OneLot = 0,
            BundleLot
        }

        /// <summary>
        /// Every field holds a reference to a widget, so copying a Button into a local variable
        /// still drives the same scene objects. The price, message, messageOutline and discountObj
        /// arrays are parallel to the product label array passed to SetGachaPrice and
        /// SetButtonMessage.
        /// </summary>
        [Serializable]
        private struct Button
        {
            public string name;
            public GameObject parent;
            public UILabel times; // ガチャ回数 金ガチャまとめて引くボタン
            /// <summary>
            /// SetGachaPrice writes these labels only when their count equals the number of prices
            /// returned.
            /// </summary>
            public UILabel[] price;
            public UILabel[] message;
            public UILabel[] messageOutline;
            /// <summary>
            /// SetButtonMessage shows the entry for a slot only when that slot's button message is
            /// null or empty.
            /// </summary>
            public GameObject[] discountObj;
            public UISprite iconSprite; // ガチャ回数 ガチャチケットボタン
            public UITexture iconTexture;
            public UILabel rarity;
            public UILabel possession; //  ガチャチケット所持数
            public GameObject diableMask; // ガチャチケットカラOFF用マスク
            public GameObject buttonObj; // 宝箱ガチャ限定
            public UITexture currencyIcon; // 宝箱ガチャ限定
            public GameObject emptyObj; // すべて引いた時の表示
        }

        /// <summary>
        /// Each value has a nested state class, and Initialize adds those classes to stateList in
        /// this same order.
        /// </summary>
        public enum State
        {
            In,
            Wait,
            Switch,
            Out
        }

        [SerializeField]
        private UIWidget anchorWidget;
        [SerializeField]
        private AnimationObject animationObject;
        [SerializeField]
        private Button[] goldGachaButton;
        [SerializeField]
        private Button[] gemGachaButton;
        [SerializeField]
        private Button[] ticketGachaButton;
        [SerializeField]
        private Button[] boxGachaButton;
        [SerializeField]
        private GameObject gold1GachaButton;
        /// <summary>
        /// Both entries are shown when a bundle draw of more than one is possible. Otherwise only
        /// OneLot is shown, centred.
        /// </summary>
        [SerializeField]
        private GameObject[] goldNormalGachaButton;
        /// <summary>
        /// These are the local positions restored to goldNormalGachaButton[i] when both buttons
        /// show, so the array must be at least as long as goldNormalGachaButton.
        /// </summary>
        [SerializeField]
        private Vector3[] goldNormalGachaButtonPos;
        /// <summary>
        /// One sprite per gauge segment. The GoldNormal case writes the first (purchase times − 1)
        /// of them, so this array must hold at least that many.
        /// </summary>
        [SerializeField]
        private UISprite[] goldGaugeStep;
        [SerializeField]
        private UILabel goldFluctuationRemainingTimes;

        public GachaTopController GachaTopCtrl { get; set; }

        public GachaPortalBannerMasterEntry PortalBannerEntry { get; set; }

        public bool IsSwitching { get; set; }

        /// <summary>
        /// This is assigned only in Initialize(Transform). Every state and handler that reads it
        /// needs that call first.
        /// </summary>
        private GachaModel gachaModel;
        /// <summary>
        /// Maps banner Class to GachaType to ProductLabel, and is rebuilt by StoreProductLabel on
        /// every entry to In. Click handlers and the preference methods index it directly, so the
        /// current banner's Class and the GachaType they read must be present.
        /// </summary>
        private Dictionary<uint, Dictionary<GachaType, ProductLabel>> productLabelsDic = new Dictionary<uint, Dictionary<GachaType, ProductLabel>>();
        /// <summary>
        /// uint.MaxValue means "not yet computed". SetButtonContent resets it, so
        /// CanDrawGoldBundleLotTimes recomputes once per In.
        /// </summary>
        private uint canDrawGoldBundleLotTimes = uint.MaxValue;
        /// <summary>
        /// Holds the ticket products for the current banner, sorted by ProductLabel. Entry i feeds
        /// ticketGachaButton[i] and the ticket click handler with index i.
        /// </summary>
        private List<GachaProductFluctuationsMasterEntry> ticketGachaProductsEntries = new List<GachaProductFluctuationsMasterEntry>();

        /// <summary>
        /// The value is cached until the sentinel is reset. It is the smaller of the gold draws
        /// still allowed and the number of ten-draw prices the held gold covers. For example, 12000
        /// gold at a price of 3000 affords 4; with 3 remaining, the result is 3.
        /// </summary>
        private uint CanDrawGoldBundleLotTimes
        {
            get
            {
                if (canDrawGoldBundleLotTimes == uint.MaxValue)
                {
                    uint goldFluctuationsRemainingTimes = gachaModel.GetGoldFluctuationsRemainingTimes(PortalBannerEntry.Class, PortalBannerEntry.GroupKey);
                    InventoryItemGold haveGoldCount = InventoryModel.Gold();
                    int nSakashoPLabelForTenDraw = gachaModel.GetSakashoProductLabel(PortalBannerEntry.Class, ProductLabel.GoldNormalTenDraw);
                    uint nSingleTenDrawPrice = gachaModel.GetGachaPriceBySakashoProductLabel(nSakashoPLabelForTenDraw);
                    // A ten-draw price of 0 yields 0 affordable draws instead of a division by
                    // zero. The GoldNormal case then treats any result of 1 or less as a single
                    // draw.
                    uint gachaPossibleLotTimesByThisPrice = (uint)(nSingleTenDrawPrice == 0 ? 0 : haveGoldCount.Count / nSingleTenDrawPrice);
                    //金ガチャを引く回数は、（金ガチャ最大回数 − 施行済み回数）をユーザーが所有しているお金で引ける回数を
                    //比較して小さい方を引く回数とする。
                    if (gachaPossibleLotTimesByThisPrice > goldFluctuationsRemainingTimes)
                    {
                        canDrawGoldBundleLotTimes = goldFluctuationsRemainingTimes;
                    }
                    else
                    {
                        canDrawGoldBundleLotTimes = gachaPossibleLotTimesByThisPrice;
                    }
                }
                return canDrawGoldBundleLotTimes;
            }
        }

        /// <summary>
        /// The base is set up first, then the four state objects are registered, then the state
        /// machine is bound to this object.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            stateList.Add(new StateIn());
            stateList.Add(new StateWait());
            stateList.Add(new StateSwitch());
            stateList.Add(new StateOut());

            stateMachine = new StateMachine<GachaTopButtonSet>(this);
        }

        /// <summary>
        /// Anchors the widget, fetches the model, prepares the animation and registers
        /// gold1GachaButton as a tutorial mask target, then runs the parameterless Initialize. This
        /// call must come before Launch, because the states use gachaModel and animationObject.
        /// </summary>
        public void Initialize(Transform anchorTransform)
        {
            anchorWidget.SetAnchor(anchorTransform);

            gachaModel = ModelFacade.Get<GachaModel>();

            animationObject.Initialize();
            TutorialDirector.Instance.RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.GoldGacha5ButtonSelection, gold1GachaButton);
            Initialize();
        }

        /// <summary>
        /// StateIn calls this on entry. Switch, Out and a failed capacity check remove the same
        /// method group, so ticket counts refresh only while the buttons are up.
        /// </summary>
        private void AddInventoryModifiedEvent()
        {
            InventoryModifiedEvent.AddHandler(InventoryModifiedEvent.EventType.GachaTicketUpdated, UpdateTicketButtonInfo);
        }

        private void RemoveInventoryModifiedEvent()
        {
            InventoryModifiedEvent.RemoveHandler(InventoryModifiedEvent.EventType.GachaTicketUpdated, UpdateTicketButtonInfo);
        }

        /// <summary>
        /// Also runs as the GachaTicketUpdated handler, so it exits at once for banners not paid
        /// with tickets. Buttons without a matching sorted entry are left as SetButtonContent set
        /// them, which is hidden.
        /// </summary>
        public void UpdateTicketButtonInfo()
        {
            if (PortalBannerEntry.CurrencyType != CurrencyType.Ticket && PortalBannerEntry.CurrencyType != CurrencyType.TimeLimitedTicket)
            {
                return;
            }
            // A ticket rarity r reads rarity[r − 1]; for example, rarity 3 reads the third
            // element.
            string[] rarity = { "１", "２", "３", "４", "５", "６", "７" };

            for (int buttonIndex = 0; buttonIndex < ticketGachaButton.Length; buttonIndex++)
            {
                // ガチャチケットボタンの数だけモデルから取得してくる
                if (ticketGachaProductsEntries.Count > buttonIndex)
                {
                    // Both icons are hidden first, and only the one matching the currency is
                    // turned back on below.
                    ticketGachaButton[buttonIndex].iconSprite.gameObject.SetActive(false);
                    ticketGachaButton[buttonIndex].iconTexture.gameObject.SetActive(false);

                    uint ticketRarity = gachaModel.GetTicketRarityByProductLabel(ticketGachaProductsEntries[buttonIndex].ProductLabel);
                    // Rarities below 5 use the "_upper" localization key, and 5 or above use the
                    // other key. For example, rarity 4 picks "gacha.ticket_gacha_button_upper".
                    ticketGachaButton[buttonIndex].rarity.text = TeldaRel.Localize.Text.Get(ticketRarity < 5 ? "gacha.ticket_gacha_button_upper" : "gacha.ticket_gacha_button", rarity[ticketRarity - 1]);
                    // ガチャチケット情報
                    uint ticketCount = 0;
                    if (PortalBannerEntry.CurrencyType == CurrencyType.Ticket)
                    {
                        // Ordinary tickets are counted per rarity and shown as a sprite chosen by
                        // rarity.
                        InventoryItemGachaTicket gachaTicket = InventoryModel.GachaTicket(ticketRarity);
                        ticketCount = gachaTicket.Count;
                        ticketGachaButton[buttonIndex].iconSprite.gameObject.SetActive(true);
                        ticketGachaButton[buttonIndex].iconSprite.spriteName = GachaUITools.TicketSpriteName(ticketRarity);
                    }
                    else if (PortalBannerEntry.CurrencyType == CurrencyType.TimeLimitedTicket)
                    {
                        ticketGachaButton[buttonIndex].iconTexture.gameObject.SetActive(true);
                        // Time-limited tickets are looked up by the banner's TicketGroupID and the
                        // rarity, and shown as a thumbnail texture with a mask.
                        InventoryItemTimeLimitedGachaTicket limitedGachaTicket = InventoryModel.TimeLimitedGachaTicket(PortalBannerEntry.TicketGroupID, ticketRarity);
                        ticketGachaButton[buttonIndex].iconTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(limitedGachaTicket.SmallThumbnailImagePath);
                        // The Material copy constructor gives this button its own material, so
                        // setting _MaskTex below leaves the material it was copied from unchanged.
                        ticketGachaButton[buttonIndex].iconTexture.material = new Material(ticketGachaButton[buttonIndex].iconTexture.material);
                        ticketGachaButton[buttonIndex].iconTexture.material.SetTexture("_MaskTex", CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(limitedGachaTicket.ThumbnailImageMaskPath));
                        ticketCount = limitedGachaTicket.Count;
                    }

                    string possession = TeldaRel.Localize.Text.Get("number.with_paper", ticketCount);

                    // With zero tickets the disable mask covers the button and the count text is
                    // wrapped in NGUI colour tags. Any positive count clears the mask.
                    if (ticketCount == 0)
                    {
                        ticketGachaButton[buttonIndex].diableMask.SetActive(true);
                        possession = "[FF0000]" + possession + "[-]";
                    }
                    else
                    {
                        ticketGachaButton[buttonIndex].diableMask.SetActive(false);
                    }

                    ticketGachaButton[buttonIndex].possession.text = possession; // ガチャチケット所持数
                    ticketGachaButton[buttonIndex].parent.SetActive(true);
                }
            }
        }        
        
        public override void Close()
        {
            // After the fade-out, StateOut sets isClosed, and no further state follows.
            ChangeState(State.Out);
        }

        public void SwitchSceneType(GachaPortalBannerMasterEntry nextPortalBannerEntry)
        {
            // The banner must be replaced before entering Switch, because Switch ends by entering
            // In, which builds the buttons from PortalBannerEntry.
            PortalBannerEntry = nextPortalBannerEntry;
            ChangeState(State.Switch);
        }

        public void Launch()
        {
            ChangeState(State.In);
        }

        public void OnGoldButtonClick()
        {
            if (IsGachaPossible())
            {
                GachaTopCtrl.OpenConfirmPopup(PortalBannerEntry.Class, productLabelsDic[PortalBannerEntry.Class][GachaType.Gold], 1);
            }
        }

        /// <summary>
        /// Uses the same Gold product label as the single button, but asks for
        /// CanDrawGoldBundleLotTimes draws. In the worked example above, that is 3.
        /// </summary>
        public void OnGoldBundleButtonClick()
        {
            if (IsGachaPossible())
            {
                GachaTopCtrl.OpenConfirmPopup(PortalBannerEntry.Class, productLabelsDic[PortalBannerEntry.Class][GachaType.Gold], CanDrawGoldBundleLotTimes);
            }
        }

        public void OnGemOneButtonClick()
        {
            if (IsGachaPossible())
            {
                GachaTopCtrl.OpenConfirmPopup(PortalBannerEntry.Class, productLabelsDic[PortalBannerEntry.Class][GachaType.GemOne], 1);
            }
        }

        public void OnGemTenButtonClick()
        {
            if (IsGachaPossible())
            {
                // The ten-draw is its own product label, so the draw count passed is still 1.
                GachaTopCtrl.OpenConfirmPopup(PortalBannerEntry.Class, productLabelsDic[PortalBannerEntry.Class][GachaType.GemTen], 1);
            }
        }

        /// <summary>
        /// The Up, Middle and Down buttons map to sorted entries 0, 1 and 2, so the list needs at
        /// least index + 1 entries.
        /// </summary>
        public void OnTicketButtonUpClick()
        {
            OpenTicketGachaConfirmPopup(0);
        }

        public void OnTicketButtonMiddleClick()
        {
            OpenTicketGachaConfirmPopup(1);
        }

        public void OnTicketButtonDownClick()
        {
            OpenTicketGachaConfirmPopup(2);
        }

        private void OpenTicketGachaConfirmPopup(int index)
        {
            if (IsGachaPossible() == false)
            {
                return;
            }
            GachaProductFluctuationsMasterEntry entry = ticketGachaProductsEntries[index];
            // Uses the entry's own Class, not PortalBannerEntry.Class as the other handlers do.
            GachaTopCtrl.OpenConfirmPopup(entry.Class, entry.ProductLabel, 1);
        }
        
        public void OnBoxTicketButtonClick()
        {
            if (IsGachaPossible() == false)
            {
                return;
            }

            GachaTopCtrl.OpenConfirmPopup(PortalBannerEntry.Class, productLabelsDic[PortalBannerEntry.Class][GachaType.Ticket], 1);
        }

        /// <summary>
        /// The capacity check runs before the state check, so an over-capacity inventory is handed
        /// to GachaTopCtrl even during animations. That path also unsubscribes the ticket handler.
        /// The Wait check then blocks clicks while In, Switch or Out is still animating.
        /// </summary>
        private bool IsGachaPossible()
        {
            if (InventoryModel.IsCharacterCountAboveCapacity())
            {
                GachaTopCtrl.HandleCapacityOverFixing();
                RemoveInventoryModifiedEvent();
                return false;
            }

            if (IsCurrentState(State.Wait) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Cleared and refilled from every banner in its valid period, not only the current one. A
        /// Class shared by several banners is filled once.
        /// </summary>
        private void StoreProductLabel()
        {
            productLabelsDic.Clear();
            List<GachaPortalBannerMasterEntry> validGatchaPortalBanner = gachaModel.GetValidPeriodPortalBanner();

            foreach (GachaPortalBannerMasterEntry entry in validGatchaPortalBanner)
            {
                if (productLabelsDic.ContainsKey(entry.Class) != true)
                {
                    productLabelsDic.Add(entry.Class, new Dictionary<GachaType, ProductLabel>());

                    // Casts every integer from 1 to the count of GachaType names, so it expects
                    // GachaType values to run 1..N without gaps. With four names, it queries 1, 2,
                    // 3 and 4.
                    for (int i = 1; i < Enum.GetNames(typeof(GachaType)).Length + 1; i++)
                    {
                        ProductLabel productLabel = gachaModel.GetProductLabel(entry.Class, (GachaType)i);

                        // Invalid labels are left out, so a GachaType the class does not sell has
                        // no key.
                        if (productLabel != ProductLabel.Invalid)
                        {
                            productLabelsDic[entry.Class].Add((GachaType)i, productLabel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets the bundle-count cache, then hides every variant of every button group, including
        /// ticket masks, box currency icons and empty markers. After that, only the variant chosen
        /// for the current banner is turned on. Product types other than Normal and Box leave
        /// everything hidden.
        /// </summary>
        private void SetButtonContent()
        {
            canDrawGoldBundleLotTimes = uint.MaxValue;

            foreach (Button button in goldGachaButton)
            {
                if (button.parent != null)
                {
                    button.parent.SetActive(false);
                }
            }

            foreach (Button button in gemGachaButton)
            {
                if (button.parent != null)
                {
                    button.parent.SetActive(false);
                }
            }

            foreach (Button button in ticketGachaButton)
            {
                if (button.parent != null)
                {
                    button.parent.SetActive(false);
                }
                if (button.diableMask != null)
                {
                    button.diableMask.SetActive(false);
                }
            }

            foreach (Button button in boxGachaButton)
            {
                if (button.parent != null)
                {
                    button.parent.SetActive(false);
                }

                if (button.currencyIcon != null)
                {
                    button.currencyIcon.gameObject.SetActive(false);
                }

                if (button.emptyObj != null)
                {
                    button.emptyObj.SetActive(false);
                }
            }

            if (PortalBannerEntry.ProductType == ProductType.Normal)
            {
                NormalGachaButtonPreference();
            }
            else if (PortalBannerEntry.ProductType == ProductType.Box)
            {
                BoxGachaButtonPreference();
            }
        }

        private void NormalGachaButtonPreference()
        {
            // Needs the current banner's Class in productLabelsDic, which StoreProductLabel filled
            // just before.
            Dictionary<GachaType, ProductLabel> pLabelDic = productLabelsDic[PortalBannerEntry.Class];

            switch (PortalBannerEntry.CurrencyType)
            {
                case CurrencyType.Gem:
                    // Multi-group gem banners need both GemOne and GemTen keys. The two discount
                    // flags pick one of four variants; for example, a discounted single with a
                    // normal ten picks OneDiscountTenNormal (index 8).
                    if (gachaModel.IsMultipleGroupGacha(PortalBannerEntry))
                    {
                        Button button;
                        button = new Button();
                        bool isGemOneDrawDiscount = GachaModel.IsDiscountGacha(pLabelDic[GachaType.GemOne]);
                        bool isGemTenDrawDiscount = GachaModel.IsDiscountGacha(pLabelDic[GachaType.GemTen]);
                        if (isGemOneDrawDiscount && isGemTenDrawDiscount)
                        {
                            button = gemGachaButton[(int)ButtonType.Discount];
                        }
                        else if (isGemOneDrawDiscount && !(isGemTenDrawDiscount))
                        {
                            button = gemGachaButton[(int)ButtonType.OneDiscountTenNormal];
                        }
                        else if (!(isGemOneDrawDiscount) && isGemTenDrawDiscount)
                        {
                            button = gemGachaButton[(int)ButtonType.OneNormalTenDiscount];
                        }
                        else
                        {
                            button = gemGachaButton[(int)ButtonType.Normal];
                        }
                        button.parent.SetActive(true);
                        List<ProductLabel> pLabels = new List<ProductLabel>();
                        // GemOne is added first, so price and message slot 0 belong to the single
                        // draw and slot 1 to the ten-draw.
                        pLabels.Add(pLabelDic[GachaType.GemOne]);
                        pLabels.Add(pLabelDic[GachaType.GemTen]);
                        SetGachaPrice(button, GetGachaPriceArray(pLabels.ToArray()));
                        SetButtonMessage(button, pLabels.ToArray());
                    }
                    else
                    {
                        //Dictionaryの中に目的のキー(この場合はGachaType.GemOne)が無い場合、
                        //そもそも該当ボタンを表示しないように
                        if (pLabelDic.ContainsKey(GachaType.GemOne))
                        {
                            // Without a GemOne key this branch is skipped, and only the GemTen
                            // path below runs.
                            switch (pLabelDic[GachaType.GemOne])
                            {
                                // Only activates the First variant; its price and message labels
                                // keep whatever the prefab holds.
                                case ProductLabel.GemOneFirst:
                                    {
                                        Button button = gemGachaButton[(int)ButtonType.First];
                                        button.parent.SetActive(true);
                                    }
                                    break;
                                case ProductLabel.GemTutorialGacha1:
                                case ProductLabel.GemTutorialGacha2:
                                case ProductLabel.GemTutorialGacha3:
                                case ProductLabel.GemTutorialGacha4:
                                case ProductLabel.GemTutorialGacha5:
                                case ProductLabel.GemTutorialGacha6:
                                case ProductLabel.GemTutorialGacha7:
                                case ProductLabel.GemTutorialGacha8:
                                case ProductLabel.GemTutorialGacha9:
                                    {
                                        // Each tutorial label shows the OneDiscount variant with
                                        // the price and message of that specific label.
                                        Button button = gemGachaButton[(int)ButtonType.OneDiscount];
                                        button.parent.SetActive(true);
                                        ProductLabel[] pLabels = new ProductLabel[1] { pLabelDic[GachaType.GemOne] };
                                        SetGachaPrice(button, GetGachaPriceArray(pLabels));
                                        SetButtonMessage(button, pLabels);
                                    }
                                    break;
                                // Uses the fixed labels GemOneNormal and GemTenNormal rather than
                                // the dictionary values. The ten-draw slot is added only when the
                                // class sells GemTen.
                                default:
                                    {
                                        Button button;
                                        button = new Button();
                                        List<ProductLabel> pLabels = new List<ProductLabel>();
                                        if (pLabelDic.ContainsKey(GachaType.GemTen))
                                        {
                                            button = gemGachaButton[(int)ButtonType.Normal];
                                            button.parent.SetActive(true);
                                            pLabels.Add(ProductLabel.GemOneNormal);
                                            pLabels.Add(ProductLabel.GemTenNormal);
                                        }
                                        else
                                        {
                                            button = gemGachaButton[(int)ButtonType.OneNormal];
                                            button.parent.SetActive(true);
                                            pLabels.Add(ProductLabel.GemOneNormal);
                                        }
                                        SetGachaPrice(button, GetGachaPriceArray(pLabels.ToArray()));
                                        SetButtonMessage(button, pLabels.ToArray());
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            // This path needs a GemTen key. Each label from GemTenFirst to
                            // GemTenTenth gets the TenDiscount variant, and any other label gets
                            // TenNormal.
                            switch (pLabelDic[GachaType.GemTen])
                            {
                                case ProductLabel.GemTenFirst:
                                case ProductLabel.GemTenSecond:
                                case ProductLabel.GemTenThird:
                                case ProductLabel.GemTenFourth:
                                case ProductLabel.GemTenFifth:
                                case ProductLabel.GemTenSixth:
                                case ProductLabel.GemTenSeventh:
                                case ProductLabel.GemTenEighth:
                                case ProductLabel.GemTenNinth:
                                case ProductLabel.GemTenTenth:
                                {
                                    Button button = gemGachaButton[(int)ButtonType.TenDiscount];
                                    button.parent.SetActive(true);
                                    ProductLabel[] pLabels = new ProductLabel[1] { pLabelDic[GachaType.GemTen] };
                                    SetGachaPrice(button, GetGachaPriceArray(pLabels));
                                    SetButtonMessage(button, pLabels);
                                }
                                    break;
                                default:
                                {
                                    Button button = gemGachaButton[(int)ButtonType.TenNormal];
                                    button.parent.SetActive(true);
                                    ProductLabel[] pLabels = new ProductLabel[1] { pLabelDic[GachaType.GemTen] };
                                    SetGachaPrice(button, GetGachaPriceArray(pLabels));
                                    SetButtonMessage(button, pLabels);
                                }
                                    break;
                            }
                        }

                    }
                    break;
                // Needs a Gold key. A label other than the three cases below leaves every gold
                // button hidden.
                case CurrencyType.Gold:
                    //ボタンは全部使わなくても良くなったため、必要に応じて表示制御
                    switch (pLabelDic[GachaType.Gold])
                    {
                        case ProductLabel.GoldFirst:
                            {
                                Button button = goldGachaButton[(int)ButtonType.First];
                                button.parent.SetActive(true);
                                ProductLabel[] pLabels = new ProductLabel[1] { ProductLabel.GoldFirst };
                                SetGachaPrice(button, GetGachaPriceArray(pLabels));
                                SetButtonMessage(button, pLabels);
                            }
                            break;
                        case ProductLabel.GoldNormal:
                        case ProductLabel.GoldNormalTenDraw:
                            {
                                Button button = goldGachaButton[(int)ButtonType.Normal];
                                button.parent.SetActive(true);

                                // A result of 0 also falls here, so the single-draw button is
                                // always offered in this case.
                                if (CanDrawGoldBundleLotTimes <= 1)
                                {
                                    //ガチャ回数が1回はもちろん、何らかの理由でTimesの計算が0回だった場合も、有無を言わさず1回ガチャ扱い
                                    goldNormalGachaButton[(int)GoldNormalButtonType.OneLot].SetActive(true);
                                    goldNormalGachaButton[(int)GoldNormalButtonType.OneLot].transform.localPosition = Vector3.zero;
                                    goldNormalGachaButton[(int)GoldNormalButtonType.BundleLot].SetActive(false);
                                    //1回ガチャになり、かつボタンが中央に来るように調整。
                                    //一括ガチャは非表示にする
                                }
                                else
                                {
                                    // With more than one draw possible, both buttons show at their
                                    // serialized positions.
                                    for (int i = 0; i < goldNormalGachaButton.Length; i++)
                                    {
                                        goldNormalGachaButton[i].SetActive(true);
                                        goldNormalGachaButton[i].transform.localPosition = goldNormalGachaButtonPos[i];
                                    }
                                }
                                //変動ガチャで一括ガチャの場合は回数を算出して表示
                                ProductLabel[] pLabels = new ProductLabel[2] { ProductLabel.GoldNormalTenDraw, ProductLabel.GoldNormalTenDraw };
                                // Both slots start at the ten-draw price, and the BundleLot slot
                                // is multiplied by the draw count. At a price of 3000 with 3
                                // draws, slot 0 shows 3000 and slot 1 shows 9000. A zero price is
                                // dropped by GetGachaPriceArray, leaving the array too short, and
                                // SetGachaPrice then writes nothing.
                                uint[] pPrice = GetGachaPriceArray(pLabels);
                                for (int i = 0; i < pPrice.Length; i++)
                                {
                                    if (i == (int)GoldNormalButtonType.BundleLot)
                                    {
                                        pPrice[i] = pPrice[i] * CanDrawGoldBundleLotTimes;
                                    }
                                }
                                SetGachaPrice(button, pPrice);
                                SetButtonMessage(button, pLabels);
                                // The times label is optional on the prefab.
                                if (button.times != null)
                                {
                                    button.times.text = CanDrawGoldBundleLotTimes.ToString();
                                }
                                
                                // Shows the raw remaining count, not limited by the gold held.
                                uint goldFluctuationsRemainingTimes = gachaModel.GetGoldFluctuationsRemainingTimes(PortalBannerEntry.Class, PortalBannerEntry.GroupKey);
                                goldFluctuationRemainingTimes.text = goldFluctuationsRemainingTimes.ToString();
                                
                                int goldFluctuationsDidTimes = gachaModel.GetGoldFluctuationsDidTimes(PortalBannerEntry.Class, PortalBannerEntry.GroupKey);
                                // Lights the first DidTimes segments out of (purchase times − 1).
                                // For example, with 5 purchase times and 2 done, steps 0 and 1 are
                                // on and steps 2 and 3 are off.
                                for (int i = 0; i < gachaModel.GetGoldGachaFluctuationsPurchaseTimes(PortalBannerEntry.Class) - 1; i++)
                                {
                                    if (i < goldFluctuationsDidTimes)
                                    {
                                        goldGaugeStep[i].spriteName = "slc_gacha_meter_on";
                                    }
                                    else
                                    {
                                        goldGaugeStep[i].spriteName = "slc_gacha_meter_off";
                                    }
                                }
                            }
                            break;

                        case ProductLabel.GoldEventOne:
                            {
                                // Event gold uses the Fluctuations variant, with one price and one
                                // message slot.
                                Button button = goldGachaButton[(int)ButtonType.Fluctuations];
                                button.parent.SetActive(true);
                                ProductLabel[] pLabels = new ProductLabel[1] { ProductLabel.GoldEventOne };
                                SetGachaPrice(button, GetGachaPriceArray(pLabels));
                                SetButtonMessage(button, pLabels);
                            }
                            break;
                    }
                    break;
                case CurrencyType.Ticket:
                case CurrencyType.TimeLimitedTicket:
                {
                    ticketGachaProductsEntries.Clear();
                    // The Clear acts on the old list, which this call then replaces with the
                    // model's result.
                    ticketGachaProductsEntries = gachaModel.GetProduct(PortalBannerEntry.Class, PortalBannerEntry.GroupKey);
                    // Sorts in ascending ProductLabel order, so the lowest label goes to the Up
                    // button (index 0).
                    ticketGachaProductsEntries.Sort((GachaProductFluctuationsMasterEntry entryA, GachaProductFluctuationsMasterEntry entryB) =>
                    {
                        return entryA.ProductLabel.CompareTo(entryB.ProductLabel);
                    });
                        
                    // Fills the ticket buttons from the freshly sorted list.
                    UpdateTicketButtonInfo();
                }
                    break;
            }
        }

        private void BoxGachaButtonPreference()
        {
            Dictionary<GachaType, ProductLabel> pLabelDic = productLabelsDic[PortalBannerEntry.Class];
            // The integer value of CurrencyType indexes boxGachaButton, so the array must follow
            // that enum's order.
            Button button = boxGachaButton[(int)PortalBannerEntry.CurrencyType];
            button.parent.SetActive(true);
            List<ProductLabel> pLabels = new List<ProductLabel>();

            // Only Gold, Gem and BoxGachaTicket add a label. For any other currency, the list
            // stays empty, and an empty price array reaches SetGachaPrice.
            switch (PortalBannerEntry.CurrencyType)
            {
                case CurrencyType.Gold:
                    pLabels.Add(pLabelDic[GachaType.Gold]);
                    break;
                case CurrencyType.Gem:
                    pLabels.Add(pLabelDic[GachaType.GemOne]);
                    break;
                case CurrencyType.BoxGachaTicket:
                    pLabels.Add(pLabelDic[GachaType.Ticket]);
                    button.currencyIcon.gameObject.SetActive(true);
                    {
                        // The box ticket icon and its mask come from the inventory item's image
                        // paths.
                        InventoryItemBoxGachaTicket boxGachaTicket = InventoryModel.BoxGachaTicket();
                        button.currencyIcon.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(boxGachaTicket.IconImagePath);
                        button.currencyIcon.material.SetTexture("_MaskTex", CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(boxGachaTicket.IconImageMaskPath));
                    }
                    break;
            }

            SetGachaPrice(button, GetGachaPriceArray(pLabels.ToArray()));
            SetButtonMessage(button, pLabels.ToArray());

            // An empty lot box hides the purchase button and shows the "all drawn" marker in its
            // place.
            bool isGachaLotBoxEmpty = gachaModel.IsPlayerLotBoxEmpty(PortalBannerEntry);
            button.buttonObj.SetActive(!isGachaLotBoxEmpty);
            button.emptyObj.SetActive(isGachaLotBoxEmpty);
        }

        // ガチャ価格設定
        private void SetGachaPrice(Button gachaButton, uint[] gachaPriceArray) 
        {
            // When the counts differ, for example because a zero price was dropped, every label
            // keeps its previous text.
            if (gachaButton.price.Length == gachaPriceArray.Length)
            {
                for (int priceIndex = 0; priceIndex < gachaButton.price.Length; priceIndex++)
                {
                    gachaButton.price[priceIndex].text = gachaPriceArray[priceIndex].ToString();
                }
            }
        }

        /// <summary>
        /// Each label is converted to its Sakasho label for the current banner Class, then priced.
        /// Zero prices are skipped, so the result can be shorter than the input, and the later
        /// prices move down a slot.
        /// </summary>
        private uint[] GetGachaPriceArray(ProductLabel[] productLabelArray)
        {
            List<int> hininProductLabels = new List<int>();

            foreach (ProductLabel productLabel in productLabelArray)
            {
                hininProductLabels.Add(gachaModel.GetSakashoProductLabel(PortalBannerEntry.Class, productLabel));
            }
            List<uint> gachaPriceArray = new List<uint>();
            gachaPriceArray.Clear();
            for (int i = 0; i < hininProductLabels.Count; i++)
            {
                uint gachaPrice = gachaModel.GetGachaPriceBySakashoProductLabel(hininProductLabels[i]);
                if (gachaPrice != 0)
                {
                    gachaPriceArray.Add(gachaPrice);
                }
            }

            return gachaPriceArray.ToArray();
        }

        // サブタイトル設定
        private void SetButtonMessage(Button gachaButton, ProductLabel[] productLabelArray)
        {
            // For each label index, the message goes to both the label and its outline, but only
            // when both arrays reach that index. A discount object is shown for a slot when that
            // slot's message is null or empty. For example, with [GemOne, GemTen] and an empty
            // GemTen message, discountObj[1] is activated.
            for (int productLabelIndex = 0; productLabelIndex < productLabelArray.Length; productLabelIndex++)
            {
                string buttonMessage = gachaModel.GetButtonMessage(PortalBannerEntry.Class, productLabelArray[productLabelIndex]);
                if (gachaButton.message.Length > productLabelIndex && gachaButton.messageOutline.Length > productLabelIndex)
                {
                    if (gachaButton.message[productLabelIndex] != null)
                    {
                        gachaButton.message[productLabelIndex].text = buttonMessage;
                    }
                    if (gachaButton.messageOutline[productLabelIndex] != null)
                    {
                        gachaButton.messageOutline[productLabelIndex].text = buttonMessage;
                    }
                }

                if (gachaButton.discountObj.Length > productLabelIndex && gachaButton.discountObj[productLabelIndex] != null)
                {
                    gachaButton.discountObj[productLabelIndex].SetActive(string.IsNullOrEmpty(buttonMessage));
                }
            }
        }

        /// <summary>
        /// The label cache must be built before SetButtonContent, because the preference methods
        /// index productLabelsDic.
        /// </summary>
        private class StateIn : State<GachaTopButtonSet>
        {
            public override void Enter(GachaTopButtonSet owner)
            {
                owner.StoreProductLabel();

                owner.SetButtonContent();

                owner.EnableAllButton(true);

                owner.animationObject.SpringPosition(null, true, 15f);
                // Completing the fade-in is the only way this state reaches Wait. Until then,
                // IsGachaPossible rejects every click.
                owner.animationObject.TweenAlpha(() =>
                {
                    owner.ChangeState(State.Wait);
                }, true, 0.25f);

                // Paired with the removal in Switch and Out, so one subscription is active per
                // visible cycle.
                owner.AddInventoryModifiedEvent();
            }

            public override void Execute(GachaTopButtonSet owner)
            {
            }

            public override void Exit(GachaTopButtonSet owner)
            {
            }
        }

        /// <summary>
        /// Wait is the only state in which IsGachaPossible lets a click through.
        /// </summary>
        private class StateWait : State<GachaTopButtonSet>
        {
            public override void Enter(GachaTopButtonSet owner)
            {
                owner.IsSwitching = false;
            }

            public override void Execute(GachaTopButtonSet owner)
            {
            }

            public override void Exit(GachaTopButtonSet owner)
            {
            }
        }

        /// <summary>
        /// Buttons are disabled and the ticket handler removed before the fade-out. The fade-out
        /// callback enters In, which rebuilds the buttons for the banner SwitchSceneType just set.
        /// </summary>
        private class StateSwitch : State<GachaTopButtonSet>
        {
            public override void Enter(GachaTopButtonSet owner)
            {
                owner.EnableAllButton(false);
                owner.RemoveInventoryModifiedEvent();

                owner.animationObject.SpringPosition(null, false, 15f);
                owner.animationObject.TweenAlpha(() =>
                {
                    owner.ChangeState(State.In);
                }, false, 0.25f);
            }

            public override void Execute(GachaTopButtonSet owner)
            {
            }

            public override void Exit(GachaTopButtonSet owner)
            {
            }
        }

        /// <summary>
        /// Like Switch, but the fade-out callback only sets isClosed and starts no further state.
        /// </summary>
        private class StateOut : State<GachaTopButtonSet>
        {
            public override void Enter(GachaTopButtonSet owner)
            {
                owner.EnableAllButton(false);
                owner.RemoveInventoryModifiedEvent();

                owner.animationObject.SpringPosition(null, false, 15f);
                owner.animationObject.TweenAlpha(() =>
                {
                    owner.isClosed = true;
                }, false, 0.25f);
            }

            public override void Execute(GachaTopButtonSet owner)
            {
            }

            public override void Exit(GachaTopButtonSet owner)
            {
            }
        }
    }
}
