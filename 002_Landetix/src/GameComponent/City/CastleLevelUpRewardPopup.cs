/*
 * Displays the reward granted by a castle level-up. Awake hides the gold, gem and message views.
 * Setting Reward then writes a caption from the first gift's item name and localized quantity, and
 * enables at most one image chosen by item type and amount. Because Awake hides everything, Reward
 * must be assigned after Awake has run or its choices are undone. Start loads the store popup
 * background and plays a sound effect. Closing runs base.PrepareClose and then the callback from
 * SetCloseAction.
 */
using System;
using TeldaRel.Localize;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using Landetix.Model.Inventory;
using Landetix.Model.Item;
using UnityEngine;

namespace Landetix.GameComponent.City
{
    public class CastleLevelUpRewardPopup : GameDialogBase
    {
        [SerializeField]
        private UILabel ItemCaption;

        [SerializeField]
        private GameObject GoldSingleImage;

        [SerializeField]
        private GameObject GoldManyImage;

        [SerializeField]
        private GameObject JewelImage;

        [SerializeField]
        private UITexture backgroundTexture;

        [SerializeField]
        private UILabel messageBoxLabel;

        private GiftBundleListModel reward;
        /// <summary>
        /// Gold threshold: an amount below 10 shows the single-gold image and 10 or more shows the
        /// many-gold image; e.g. 9 picks single and 10 picks many.
        /// </summary>
        private readonly int goldAmountMany = 10;
        /// <summary>
        /// Empty default so PrepareClose can call it when no close callback was supplied.
        /// </summary>
        private Action onCloseAction = delegate
        {
        };

        public GiftBundleListModel Reward
        {
            get { return reward; }
            set
            {
                reward = value;

                // A null reward leaves the caption untouched and every image hidden.
                if (reward != null)
                {
                    // Only the gift returned by GetFirstGiftModel drives the caption and image.
                    var gift = reward.GetFirstGiftModel();
                    ItemCaption.text = gift.ItemModel.ItemName + Text.Get("quantity", gift.Amount);

                    // Gems also reveal the message box label. Item types other than gem and gold
                    // get the caption only, with no image.
                    if (gift.ItemType == InventoryItemType.Gem)
                    {
                        JewelImage.SetActive(true);
                        messageBoxLabel.gameObject.SetActive(true);
                    }
                    else if (gift.ItemType == InventoryItemType.Gold)
                    {
                        if (gift.Amount < goldAmountMany)
                        {
                            GoldSingleImage.SetActive(true);
                        }
                        else
                        {
                            GoldManyImage.SetActive(true);
                        }
                    }
                }
            }
        }

        public void SetCloseAction(Action onCloseAction)
        {
            this.onCloseAction = onCloseAction;
        }

        protected override void PrepareClose()
        {
            base.PrepareClose();
            onCloseAction();
        }

        protected override void Awake()
        {
            base.Awake();

            // Everything starts hidden so the Reward setter only has to enable the one view it
            // picks.
            GoldSingleImage.SetActive(false);
            GoldManyImage.SetActive(false);
            JewelImage.SetActive(false);
            messageBoxLabel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Start
        /// </summary>
        private void Start()
        {
            //画像読み込み
            LoadAssets();

            //SE再生
            PlaySE();
        }

        private void LoadAssets()
        {
            // Uses the store background slot rather than one specific to castle level-ups.
            string path = Landetix.Library.Resource.Path.Common.PopupBGPath(Landetix.Library.Resource.Path.Common.EPopupBG.Store);
            backgroundTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(path);
        }

        private void PlaySE()
        {
            DeALAudio.Instance.Play("CommonEffortSE",
                "GetAchievement");
        }

        protected override void OnClose()
        {
            base.OnClose();
        }
    }
}
