/*
 * Confirmation dialog that lets the user player extend a round by spending gems. Initialize takes
 * the war field, the gem purchase and retire dialogs and the user's GemHandler. Start wires the
 * Yes and No buttons and queues their unsubscribing on the destroy event. Each time the dialog
 * opens, PlayShow reads the gem and continue counts, fills the status and notice views, and
 * chooses what Yes will do and how the next hide behaves. Yes either extends the round or opens
 * the purchase dialog, and No slides over to the retire dialog.
 */
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Player;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller
{
    public class ExtendRoundConfirmationDialogController : FullScreenModalController
    {
        [SerializeField] private GemStatusController gemStatusController;
        [SerializeField] private GemConsumptionNoticeController gemConsumptionNoticeController;
        [SerializeField] private Animation contentAnimation;
        [SerializeField] private Animation gemConsumptionNoticeAnimation;
        [SerializeField] private UISprite roundZeroOverlapSprite;
        [SerializeField] private GameObject guideGameObject;
        [SerializeField] private UILabel limitGuideLabel;
        [SerializeField] private string limitGuideTextFormat;
        [SerializeField] private string noRemainingCountGuideTextFormat;

        private ButtonController yesButtonController;
        /// <summary>
        /// Action chosen in PlayShow for the Yes button; it is consumed when used and cleared when
        /// No is taken.
        /// </summary>
        private System.Action onClickYes;

        private IWarField warField;
        private PurchaseGemConfirmationDialogController purchaseGemConfirmationDialogController;
        private RetireConfirmationDialogController retireConfirmationDialogController;

        private GemHandler gemHandler;

        /// <summary>
        /// 初期化時の処理。
        /// </summary>
        protected override void Start()
        {
            base.Start();

            // 各ボタンコントローラの初期化
            var buttonControllers = GetComponentsInChildren<ButtonController>();
            foreach (var controller in buttonControllers)
            {
                // Buttons are told apart by the name of their parent object; a button under any
                // other parent gets no handler.
                var parentGameObject = controller.transform.parent.gameObject;

                if (parentGameObject.name == "YesButton")
                {
                    yesButtonController = controller;
                    controller.Click += OnClickYes;
                    // Unsubscribing through destroy stops the button from calling into this dialog
                    // after it is destroyed.
                    destroy += () => controller.Click -= OnClickYes;
                }
                else if (parentGameObject.name == "NoButton")
                {
                    controller.Click += OnClickNo;
                    destroy += () => controller.Click -= OnClickNo;
                }
            }

        }

        #region Initialize

        public void Initialize(WarFieldController warFieldController)
        {
            this.warField = warFieldController.WarField;
            this.purchaseGemConfirmationDialogController = warFieldController.UIRootController.PurchaseGemConfirmationDialogController;
            this.retireConfirmationDialogController = warFieldController.UIRootController.RetireConfirmationDialogController;
            this.gemHandler = warField.GetPlayerBySide(Side.User).GetGameObject().GetComponent<GemHandler>();
        }
        #endregion

        #region Button Event Handler

        public override void Back()
        {
            OnClickNo();
        }

        /// <summary>
        /// 「はい」のクリック時の処理。
        /// </summary>
        private void OnClickYes()
        {
            if (UIRootController.IsInputLocked) return;

            // The action is taken out before hiding so a second click cannot run it again; Hide
            // stores it as the close callback, so it runs after the dialog closes.
            if (yesButtonController.Enabled)
            {
                var callback = onClickYes;
                onClickYes = null;
                Hide(callback);
            }
        }

        /// <summary>
        /// 「いいえ」のクリック時の処理。
        /// </summary>
        private void OnClickNo()
        {
            if (UIRootController.IsInputLocked) return;

            // Leaves background, HUD and footer as they are and slides this dialog left, so the
            // retire dialog, shown with matching settings, can take its place.
            HideBackgroundOnHide = false;
            ShowHudAfterHide = false;
            ShowFooterAfterHide = false;
            DialogTransitionMode = DialogTransitionMode.SlideLeft;
            Hide(() =>
            {
                // Clears the earlier Yes action; a return from the retire dialog reopens this one,
                // and PlayShow then picks a new action.
                onClickYes = null;

                retireConfirmationDialogController.ShowBackgroundOnShow = false;
                retireConfirmationDialogController.HideHudBeforeShow = false;
                retireConfirmationDialogController.HideFooterBeforeShow = false;
                retireConfirmationDialogController.DialogTransitionMode = DialogTransitionMode.SlideRight;
                retireConfirmationDialogController.Show(
                    // 撤退処理
                    () =>
                    {
                        var userPlayer = warField.GetPlayerBySide(Side.User) as User;
                        var statistic = userPlayer.Statistic;
                        statistic.AccomplishedWinConditionType = (uint) Model.WinCondition.WinConditionType.Retirement;
                    },

                    // 戻る処理
                    () =>
                    {
                        ShowBackgroundOnShow = false;
                        HideHudBeforeShow = false;
                        HideFooterBeforeShow = false;
                        DialogTransitionMode = DialogTransitionMode.SlideLeft;
                        Show(null);
                    },
                    // 閉じた時の処理。
                    null
                    );
            });
        }
        #endregion

        #region Dialog Open/Close.

        /// <summary>
        /// ダイアログが出現する際の表示処理。
        /// </summary>
        protected override System.Collections.IEnumerator PlayShow()
        {
            // Captured before the branches below overwrite DialogTransitionMode for the coming
            // hide; this captured value picks the show animation.
            var dialogTransitionMode = DialogTransitionMode;
            var currentAmount = gemHandler.CurrentGemAmount;
            var requiredAmount = gemHandler.RequiredGemAmountToExtendRound;
            gemStatusController.Setup(currentAmount, requiredAmount);
            var consumedGemAmount = gemHandler.ConsumedGemAmount;
            
            gemConsumptionNoticeController.gameObject.SetActive(true);
            gemConsumptionNoticeController.Setup(consumedGemAmount);

            var statistic = (warField.GetPlayerBySide(Side.User) as User).Statistic;
            var remainingContinueCount = gemHandler.GetRemainingContinueCount(statistic.TotalContinueCount);
            var showLimitGuide = gemConsumptionNoticeController.ShouldShowRemainingContinueCountNotice(remainingContinueCount);
            limitGuideLabel.gameObject.SetActive(showLimitGuide);
            guideGameObject.SetActive(!showLimitGuide);

            // The no-remaining text is set for any count at or below zero, but it is visible only
            // when showLimitGuide has made the label active.
            if (remainingContinueCount <= 0)
            {
                limitGuideLabel.text = noRemainingCountGuideTextFormat;
            }
            else if (showLimitGuide)
            {
                limitGuideLabel.text = string.Format(limitGuideTextFormat, remainingContinueCount.ToString());
            }

            // Yes is disabled only when the count is exactly zero; OnClickYes ignores clicks while
            // it is disabled.
            yesButtonController.Enabled = remainingContinueCount != 0;

            // With enough gems, Yes hides the dialog with the hide flags set to true, then locks
            // input and extends the round. For example, 120 gems against a requirement of 100
            // takes this branch, while 80 against 100 takes the purchase branch.
            if (currentAmount >= requiredAmount)
            {
                HideBackgroundOnHide = true;
                ShowHudAfterHide = true;
                ShowFooterAfterHide = true;
                DialogTransitionMode = DialogTransitionMode.Normal;
                onClickYes = () =>
                {
                    this.UIRootController.LockInput();
                    warField.GetPlayerBySide(Side.User).ExtendRound();
                };
            }
            else
            {
                // Reopens this dialog without touching background, HUD or footer, which the hide
                // below leaves in place; its PlayShow then reads the gem amount again.
                System.Action onShopClosed = () =>
                {
                    ShowBackgroundOnShow = false;
                    HideHudBeforeShow = false;
                    HideFooterBeforeShow = false;
                    DialogTransitionMode = DialogTransitionMode.Normal;
                    Show(null);
                };

                HideBackgroundOnHide = false;
                ShowHudAfterHide = false;
                ShowFooterAfterHide = false;
                DialogTransitionMode = DialogTransitionMode.Normal;
                // Yes hides this dialog and then opens the purchase dialog; its first and third
                // callbacks both reopen this dialog the same way.
                onClickYes = () =>
                {
                    purchaseGemConfirmationDialogController.Show(
                        onShopClosed,
                        null,
                        () =>
                        {
                            ShowBackgroundOnShow = false;
                            HideHudBeforeShow = false;
                            HideFooterBeforeShow = false;
                            DialogTransitionMode = DialogTransitionMode.Normal;
                            Show(null);
                        },
                        null);
                };
            }

            // Offsets are removed for the show animation, and ResetOffset restores them at the end
            // of PlayHide.
            RemoveOffset();

            // Counts base animation callbacks still pending; each animation started adds one, and
            // its completion callback subtracts one.
            var waitCount = 0;
            var delayBeforeShowGemConsumptionNotice = 0f;
            string contentAnimName = null;
            switch (dialogTransitionMode)
            {
                case DialogTransitionMode.SlideLeft:
                    waitCount++;
                    // 0.06666667 seconds is 2/30, two frames at 30 frames per second, before the
                    // buttons appear in the slide-in.
                    BasicDialogAnimationController.DelayBeforeShowButtons = 0.06666667f;
                    BasicDialogAnimationController.Show(dialogTransitionMode,
                        () => { waitCount--; });

                    // Hides the round-zero overlay sprite for the slide-in; MarkAsChanged makes
                    // the widget redraw with the new alpha.
                    roundZeroOverlapSprite.alpha = 0f;
                    roundZeroOverlapSprite.MarkAsChanged();
                    break;
                default:
                    waitCount++;
                    // 22 frames at 30 frames per second, about 0.73 seconds; both the buttons and
                    // the gem notice wait this long, so they follow the content clip started
                    // below.
                    var delay = 22f/30f;
                    delayBeforeShowGemConsumptionNotice = delay;
                    BasicDialogAnimationController.DelayBeforeShowButtons = delay;
                    BasicDialogAnimationController.ShowWithoutContent(() => { waitCount--; });

                    contentAnimName = "ExtendRoundDialogContent@Show";
                    contentAnimation.Play(contentAnimName);
                    break;
            }

            if (delayBeforeShowGemConsumptionNotice > 0f)
            {
                yield return new WaitForSeconds(delayBeforeShowGemConsumptionNotice);
            }

            var gemConsumptionNoticeAnimName = "DialogContentElement@Show";
            gemConsumptionNoticeAnimation.Play(gemConsumptionNoticeAnimName);

            // Ends once the base callback has fired and, if a content clip was started, that clip
            // has stopped or the Animation component is disabled.
            while (waitCount > 0 || contentAnimName != null && contentAnimation.enabled && contentAnimation.IsPlaying(contentAnimName))
            {
                yield return null;
            }
        }

        protected override System.Collections.IEnumerator PlayHide()
        {
            var waitCount = 0;
            string contentAnimName = null;
            // Uses whatever mode PlayShow or a click handler set last; any mode other than
            // SlideLeft hides with Normal.
            switch (this.DialogTransitionMode)
            {
                case DialogTransitionMode.SlideLeft:
                    waitCount++;
                    BasicDialogAnimationController.Hide(DialogTransitionMode, () => { waitCount--; });
                    break;
                default:
                    waitCount++;
                    BasicDialogAnimationController.Hide(DialogTransitionMode.Normal,
                        () => { waitCount--; });
                    break;
            }

            // The notice hide clip is started but not waited on; only the base hide callback holds
            // the loop below.
            if (gemConsumptionNoticeController.gameObject.activeInHierarchy)
            {
                var gemConsumptionNoticeAnimName = "DialogContentElement@Hide";
                gemConsumptionNoticeAnimation.Play(gemConsumptionNoticeAnimName);
            }

            while (waitCount > 0 || contentAnimName != null && contentAnimation.enabled && contentAnimation.IsPlaying(contentAnimName))
            {
                yield return null;
            }

            ResetOffset();
        }
        #endregion
    }
}
