/*
 * Shows a single mail entry: its title and body, how long ago it arrived, whether it was read, and
 * optionally one attached item icon placed below the message text. Initialize fills the labels
 * from the entry's Message and builds the icon when an item is passed. It then resets the scroll
 * view, registers the close button as a tutorial mask target and tries to advance the tutorial
 * flow. Closing runs OnCloseCallback, then the base close, then another tutorial progress attempt.
 * Start loads the medium popup background from the resource cache.
 */
using UnityEngine;

using System;

using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using Landetix.Dao.MutableDao;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Inventory;
using Landetix.GameComponent.Tutorial;
using static Landetix.Dao.MasterData.TutorialProcess;


namespace Landetix.GameComponent.City {
    public class MailMessagePopup : CityDialogBase {
        [SerializeField] private UILabel titleLabel;
        [SerializeField] private UILabel dateLabel;
        [SerializeField] private UILabel messageLabel;
        [SerializeField] private UITexture backgroundTexture;
        [SerializeField] private UIScrollView contentsScrollView;
        [SerializeField] private GameObject itemIconPrefab;
        [SerializeField] private Transform contentsRoot;
        [SerializeField] private int messageItemSpacingY;
        [SerializeField] private GameObject closeButton;
        [SerializeField] private UISprite readTextBackgroundSprite;
        [SerializeField] private UISprite unreadTextBackgroundSprite;
        [SerializeField] private UISprite readStampSprite;

        public MailMessagePopupOnCloseCallback OnCloseCallback;

        public void Initialize(UserPresentBoxEntry mailData, bool read, IItem item = null) {
            // switch backgrounds
            this.readTextBackgroundSprite.gameObject.SetActive(read);
            // The read stamp and the read background follow the same flag, and the unread
            // background takes the opposite value.
            this.readStampSprite.gameObject.SetActive(read);
            this.unreadTextBackgroundSprite.gameObject.SetActive(!read);

            if (mailData != null) {
                // The first line break splits the title from the body, so "Sale\nAll items" gives
                // the title "Sale" and the body "All items". With no break (index -1), or with a
                // break at index 0, the whole message goes into both labels.
                int titleEnd = mailData.Message.IndexOf('\n');
                if (titleEnd > 0) {
                    this.titleLabel.text = mailData.Message.Substring(0, titleEnd);
                    this.messageLabel.text = mailData.Message.Substring(titleEnd + 1);
                }
                else {
                    this.titleLabel.text = mailData.Message;
                    this.messageLabel.text = mailData.Message;
                }

                // Elapsed time since the entry was created: CreatedAt is multiplied by 1000, and
                // the difference is read as milliseconds before it is formatted.
                TimeSpan timespan = TimeSpan.FromMilliseconds(DateUtil.UnixTime() - (mailData.CreatedAt * 1000));
                this.dateLabel.text = CityUITools.FormattedMailTimeReceived(timespan);
            }

            // The amount comes from mailData.ItemCount, so this block expects mailData to be set
            // whenever item is passed.
            if (item != null) {
                GameObject itemIconGO = NGUITools.AddChild(this.contentsRoot.gameObject, this.itemIconPrefab);
                NGUITools.SetLayer(itemIconGO.gameObject, this.contentsScrollView.gameObject.layer);
                MailContentsItemIcon itemIcon = itemIconGO.GetComponent<MailContentsItemIcon>();
                itemIcon.SetScale(ItemIcon.ScaleType.Size100);
                itemIcon.Initialize(item, ItemIcon.ShowType.Opend);
                itemIcon.SetName((item is ITrophyItemData) ? ((ITrophyItemData)item).RewardName : item.ItemName);
                itemIcon.SetAmount(mailData.ItemCount);

                // The icon's centre goes below the message. Its y is the label's y, minus the
                // message's full height (twice its extents), minus half the icon's height, minus
                // messageItemSpacingY. For example, label y 100, message height 80, icon
                // half-height 50 and spacing 10 give y -40.
                Vector3 localPos = this.messageLabel.transform.localPosition;
                Bounds messageBounds = this.messageLabel.CalculateBounds();
                Bounds itemIconBound = NGUIMath.CalculateRelativeWidgetBounds(itemIconGO.transform);
                float itemTopPos = localPos.y - (messageBounds.extents.y * 2) - itemIconBound.extents.y - this.messageItemSpacingY;
                itemIconGO.transform.localPosition = new Vector3(0, itemTopPos, 0);
            }

            // The scroll view is reset after the content is added, so it measures against the
            // content just built.
            this.contentsScrollView.ResetPosition();
            // as this cdialog can opened from city or WM, we do not remove. it is problem as we always have this mask request
            TutorialDirector.Instance.RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.PresentBoxResultDoneSelection, closeButton);
            TutorialDirector.Instance.TryProgress(TutorialFlowTrigger.END_PRESENT_BOX_CONFIRM_MASK, null);
        }

        protected override void OnClose() {
            if (OnCloseCallback != null) {
                OnCloseCallback();
            }

            base.OnClose();

            // This runs after the callback and the base close, in that order.
            TutorialDirector.Instance.TryProgress(TutorialFlowTrigger.END_PRESENT_BOX_GO_TO_CITY, null);
        }

        void Start() {
            this.LoadAssets();
        }

        private void LoadAssets() {
            string backgroundTexturePath = Landetix.Library.Resource.Path.Common.PopupBGPath(Landetix.Library.Resource.Path.Common.EPopupBG.Medium);
            this.backgroundTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(backgroundTexturePath);
        }
    }
}
