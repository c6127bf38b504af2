/*
 * Shows the current gem amount next to a second amount, under a header that switches between
 * ConsumptionText and FixedText. Setup shows the button that opens the special-law web view
 * dialog, and SetupResult hides it. Start subscribes that button, and OnDestroy runs the queued
 * unsubscribe.
 */
using System;
using Landetix.GameComponent.Common;
using Landetix.Library;
using BridaFen.WebViewPlus.Ui;

namespace Landetix.GameComponent.WarField.Controller {
    public class GemStatusController : GameBehaviour {
        #region Fields and Properties

        public UILabel currentAmountLabel;

        public UILabel requiredAmountLabel;

        public UILabel requiredAmountHeaderLabel;

        public string ConsumptionText;
        public string FixedText;

        public ButtonController tokushoButton;

        #endregion

        #region Initialization/Destruction

        // 初期化処理
        private void Start() {
            this.tokushoButton.Click += this.OnClickTokushoButton;

            this.destroy += () => {
                this.tokushoButton.Click -= this.OnClickTokushoButton;
            };
        }

        private void OnDestroy() {
            this.destroy();
        }

        #endregion

        #region Control

        public void Setup(uint currentAmount, uint requiredAmount) {
            this.currentAmountLabel.text = currentAmount.ToString();
            this.requiredAmountLabel.text = requiredAmount.ToString();
            this.requiredAmountHeaderLabel.text = this.ConsumptionText;

            this.tokushoButton.Visible = true;
        }

        public void SetupResult(uint currentAmount, uint fixedAmount) {
            this.currentAmountLabel.text = currentAmount.ToString();
            this.requiredAmountLabel.text = fixedAmount.ToString();
            this.requiredAmountHeaderLabel.text = this.FixedText;

            this.tokushoButton.Visible = false;
        }

        #endregion

        #region Utility

        /// <summary>
        /// Starts with an empty delegate, so OnDestroy can invoke it even if Start never added a
        /// handler.
        /// </summary>
        private event Action destroy = () => { };

        #endregion

        /// <summary>
        /// Touch input is guarded until the web view dialog reports back; Guard and Unguard use the
        /// same key string.
        /// </summary>
        private void OnClickTokushoButton() {
            TouchGuardManager.Guard("GemStatusController.SpecialLawDialog");
            TeldaRel.Singleton<WebViewManager>.Instance.OpenSpecialLawDialog((WebViewDialog webView) =>
            {
                TouchGuardManager.Unguard("GemStatusController.SpecialLawDialog");
            });
        }
    }
}
