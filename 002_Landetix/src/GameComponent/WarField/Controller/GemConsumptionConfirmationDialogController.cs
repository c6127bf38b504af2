/*
 * Shows how many gems a battle consumed. It fills the gem status panel in result form and adds two
 * breakdown rows: round extensions at 1 gem each and empty-life recoveries at 3 gems each.
 * Initialize must be called with the war field before Show, because PlayShow reads the user
 * player's GemHandler and statistics. Show stores the OK action; the OK button or Back hides the
 * dialog and passes that action on as the hide callback. The OK button is found in Start by its
 * parent object's name.
 */
using System;
using System.Collections;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Player;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller {
    public class GemConsumptionConfirmationDialogController : FullScreenModalController {
        #region Fields and Properties

        [SerializeField]
        private UIWidget contentRootWidget;

        [SerializeField]
        private GemStatusController gemStatusController;

        [SerializeField]
        private Animation gemStatusBaseAnimation;

        [SerializeField]
        private UILabel requiredAmountForExtendRoundLabel;

        [SerializeField]
        private UILabel calculationForExtendRoundLabel;

        [SerializeField]
        private UILabel requiredAmountForRecoverEmptyLifeLabel;

        [SerializeField]
        private UILabel calculationForRecoverEmptyLifeLabel;

        [SerializeField]
        private string gemRequiredAmountLabelFormat;

        [SerializeField]
        private string gemCalculationLabelFormat;


        private Action onClickOk;

        private IWarField warField;
        private GemHandler gemHandler;

        #endregion

        #region Initialization/Destruction

        protected override void Start() {
            base.Start();

            // Only buttons whose parent object is named OkButton are wired. The matching
            // unsubscribe is queued on destroy, so the handler is detached together with the
            // dialog.
            ButtonController[] buttonController = GetComponentsInChildren<ButtonController>();

            foreach (ButtonController matchbuttonController in buttonController) {
                GameObject uiGameObject = matchbuttonController.transform.parent.gameObject;

                if (uiGameObject.name == "OkButton") {
                    matchbuttonController.Click += this.OnClickOk;

                    this.destroy += () => {
                        matchbuttonController.Click -= this.OnClickOk;
                    };
                }
            }
        }

        /// <summary>
        /// Stores the war field and the GemHandler on the user player's GameObject; PlayShow needs
        /// both.
        /// </summary>
        public void Initialize(WarFieldController warFieldController) {
            this.warField = warFieldController.WarField;
            this.gemHandler = this.warField.GetPlayerBySide(Side.User).GetGameObject().GetComponent<GemHandler>();
        }

        #endregion

        #region Update

        public override void Back() {
            this.OnClickOk();
        }

        /// <summary>
        /// Ignored while input is locked, which the base routines do for a whole show or hide. The
        /// action is taken and cleared before Hide, so it becomes the hide callback and a later
        /// Show starts with no leftover action.
        /// </summary>
        private void OnClickOk() {
            if (this.UIRootController.IsInputLocked) {
                return;
            }

            Action callbackAction = this.onClickOk;
            this.onClickOk = null;
            this.Hide(callbackAction);
        }

        #endregion

        #region Control

        public void Show(Action onClickOk, Action callback) {
            this.onClickOk = onClickOk;
            base.Show(callback);
        }

        #endregion

        #region Control (Internal)

        protected override IEnumerator PlayShow() {
            // 出現時に少し待ち時間を入れる。
            this.contentRootWidget.alpha = 0f;
            this.contentRootWidget.MarkAsChanged();

            // The handler already holds the balance after consumption, so the consumed amount is
            // added back. For example, current 7 and consumed 3 give an initial 10, shown with 3
            // consumed.
            uint consumedGemAmount = this.gemHandler.ConsumedGemAmount;

            // 注：ダイアログの初期化時点からすでにジェムは消費済みなので、初期値はここで足しておきます。
            uint initialAmount = this.gemHandler.CurrentGemAmount + consumedGemAmount;

            // 出撃時の表示は(結果表示なので)差分表示にします。
            this.gemStatusController.SetupResult(initialAmount, consumedGemAmount);

            User user = this.warField.GetPlayerBySide(Side.User) as User;

            {
                // Each extended round costs 1 gem; for example, ExtendRound 2 fills the
                // calculation format with 2 and 2.
                uint requiredAmount = 1;
                uint continueCount = user.Statistic.ExtendRound;
                uint consumedAmount = requiredAmount * continueCount;

                this.requiredAmountForExtendRoundLabel.text = string.Format(this.gemRequiredAmountLabelFormat, requiredAmount);
                this.calculationForExtendRoundLabel.text = string.Format(this.gemCalculationLabelFormat, continueCount, consumedAmount);
            }

            {
                // Each recovery costs 3 gems, and the two recovery statistics are summed. For
                // example, 1 recovery without units alive and 1 with units alive give a count of 2
                // and 6 gems.
                uint requiredAmount = 3;
                uint continueCount = user.Statistic.RecoverEmptyLifeWithoutUnitsAlive + user.Statistic.RecoverEmptyLifeWithUnitsAlive;
                uint consumedAmount = requiredAmount * continueCount;

                this.requiredAmountForRecoverEmptyLifeLabel.text = string.Format(this.gemRequiredAmountLabelFormat, requiredAmount);
                this.calculationForRecoverEmptyLifeLabel.text = string.Format(this.gemCalculationLabelFormat, continueCount, consumedAmount);
            }

            // ヴェールを外した状態で表示します。
            this.RemoveOffset();

            // The base clip is played, and waited on below, only while the Animation component is
            // enabled.
            if (this.gemStatusBaseAnimation.enabled) {
                this.gemStatusBaseAnimation.Play("GemConsumptionBase@Show");
            }

            // A fixed 0.2 s pause after the labels are filled and before the dialog animation
            // starts.
            yield return new WaitForSeconds(0.2f);

            int waitCount = 0;

            this.BasicDialogAnimationController.Show(DialogTransitionMode.Normal, () => {
                --waitCount;
            });

            // ダイアログが出現しきるまで待つ。
            while (waitCount > 0 || (this.gemStatusBaseAnimation.enabled && this.gemStatusBaseAnimation.IsPlaying("GemConsumptionBase@Show"))) {
                yield return null;
            }
        }

        /// <summary>
        /// Starts the base hide clip and the dialog hide together, then waits on the clip before
        /// ResetOffset.
        /// </summary>
        protected override IEnumerator PlayHide() {
            if (this.gemStatusBaseAnimation.enabled) {
                this.gemStatusBaseAnimation.Play("GemConsumptionBase@Hide");
            }

            int waitCount = 0;

            this.BasicDialogAnimationController.Hide(DialogTransitionMode.Normal, () => {
                --waitCount;
            });

            // 次のアニメーションが再生される前にヴェールを掛けます。
            // 注：なお、これにより次のダイアログの初期状態がヴェールが掛かった状態になります。
            while (waitCount > 0 || (this.gemStatusBaseAnimation.enabled && this.gemStatusBaseAnimation.IsPlaying("GemConsumptionBase@Hide"))) {
                yield return null;
            }

            this.ResetOffset();
        }

        #endregion
    }
}
