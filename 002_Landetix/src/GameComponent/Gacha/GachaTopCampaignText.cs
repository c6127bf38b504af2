/*
 * Shows a gacha campaign's title and body text in a dialog and tells its close subscribers once.
 * Initialize fills both labels and rewinds the scroll view; the close button and the back action
 * share one close path.
 */
using System;
using Landetix.Model.Gacha;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Gacha {
    public class GachaTopCampaignText : GameDialogBase {
        [UnityEngine.SerializeField]
        private UILabel titleLabel;
        [UnityEngine.SerializeField]
        private JapaneseHyphenation bodyTextArea;
        [UnityEngine.SerializeField]
        private UIScrollView scrollView;
        [UnityEngine.SerializeField]
        private UIButton closeButton;

        public event System.Action OnCloseButtonClickAction = () => { };

        public override void Close() {
            // Turning the button off before closing stops it taking further clicks while the
            // dialog closes.
            this.closeButton.isEnabled = false;

            base.Close();
        }

        public override void Back() {
            OnCloseButtonClick();
        }

        public void Initialize (GachaCampaignTextModel campaign) {
            this.titleLabel.text = campaign.TitleText;
            this.bodyTextArea.text = campaign.BodyText;

            this.scrollView.ResetPosition();
        }

        public void OnCloseButtonClick() {
            Close();

            if (OnCloseButtonClickAction != null) {
                OnCloseButtonClickAction();

                // Cleared after the first call, so a later close click or back press does not run
                // the subscribers again.
                OnCloseButtonClickAction = null;
            }
        }
    }
}
