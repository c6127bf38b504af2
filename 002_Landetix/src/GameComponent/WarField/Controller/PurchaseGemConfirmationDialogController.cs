/*
 * Shows a confirmation popup before the gem shop opens. Start wires the Yes and No buttons by
 * their parent objects' names, and turns off all HUD, footer and background changes. The Show
 * overload stores three callbacks. Yes runs the hiding callback, hides with one animation and then
 * opens the gem shop, passing onShopClosed. No hides with another animation and then calls
 * onClickNo. PlayHide reads the animation name chosen by the button and clears it. Both paths
 * reset the stored callbacks so that none runs twice.
 */
using Landetix.GameComponent.Common;
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller
{
    /// <summary>
    /// ジェム購入画面を開く際の確認メッセージを管理するコンポーネント。
    /// </summary>
    public class PurchaseGemConfirmationDialogController : FullScreenModalController
    {
        /// <summary>
        /// ポップアップ部分のアニメーション。
        /// </summary>
        [SerializeField]
        private Animation popupAnimation;

        /// <summary>
        /// アニメーション。
        /// </summary>
        private Animation anim;

        /// <summary>
        /// Runs when Yes is pressed, before the popup starts hiding, and is then cleared.
        /// </summary>
        private Action onHidingOnClickYes;

        /// <summary>
        /// Passed to the gem shop dialog's Show when Yes opens it.
        /// </summary>
        private Action onShopClosed;

        /// <summary>
        /// Runs after the popup has hidden through No or Back; Yes clears it without calling it.
        /// </summary>
        private Action onClickNo;

        /// <summary>
        /// Set by OnClickYes or OnClickNo to pick the popup's hide animation, then consumed and
        /// cleared by PlayHide.
        /// </summary>
        private string hideAnimName;

        private GemShopDialogController gemShopDialogController;

        /// <summary>
        /// 初回実行処理
        /// </summary>
        protected override void Start()
        {
            base.Start();

            ButtonController[] buttonControllers = GetComponentsInChildren<ButtonController>();
            foreach (var buttonController in buttonControllers)
            {
                // Buttons are identified by the name of their parent GameObject; a button under
                // any other parent gets no handler.
                GameObject buttonTransform = buttonController.transform.parent.gameObject;
                if (buttonTransform.name == "YesButton")
                {
                    buttonController.Click += OnClickYes;
                    destroy += () => { buttonController.Click -= OnClickYes; };
                }
                else if (buttonTransform.name == "NoButton")
                {
                    buttonController.Click += OnClickNo;
                    destroy += () => { buttonController.Click -= OnClickNo; };
                }
            }

            anim = GetComponentInChildren<Animation>();
            // The popup overlays the current screen, so showing or hiding it leaves the
            // background, HUD and footer as they are.
            ShowBackgroundOnShow = false;
            HideHudBeforeShow = false;
            HideFooterBeforeShow = false;
            HideBackgroundOnHide = false;
            ShowHudAfterHide = false;
            ShowFooterAfterHide = false;
        }

        /// <summary>
        /// This must run before Yes is pressed, since the Yes hide callback shows
        /// gemShopDialogController.
        /// </summary>
        public void Initialize(WarFieldController warFieldController)
        {
            gemShopDialogController = warFieldController.UIRootController.GemShopDialogController;
        }

        /// <summary>
        /// バックします
        /// </summary>
        public override void Back()
        {
            OnClickNo();
        }

        /// <summary>
        /// Yes ボタンが押された時に呼ばれます。
        /// </summary>
        private void OnClickYes()
        {
            if (UIRootController.IsInputLocked) {
                return;
            }

            // The callback is invoked once and then nulled, so a second Yes press cannot repeat
            // it.
            if (onHidingOnClickYes != null) {
                onHidingOnClickYes();
                onHidingOnClickYes = null;
            }
            hideAnimName = "PopupWindow@Hide";
            Hide(() => {
                // onClickNo is dropped because Yes was chosen. onShopClosed is handed to the shop
                // dialog and then cleared here.
                onClickNo = null;
                gemShopDialogController.ShowBackgroundOnShow = false;
                gemShopDialogController.HideHudBeforeShow = false;
                gemShopDialogController.HideFooterBeforeShow = false;
                gemShopDialogController.Show(onShopClosed, null);
                onShopClosed = null;
            });
        }

        /// <summary>
        /// No ボタンが押された時に呼ばれます。
        /// </summary>
        private void OnClickNo()
        {
            if (UIRootController.IsInputLocked) {
                return;
            }

            hideAnimName = "PopupWindow@SlideDown";
            Hide(() => {
                // The callback is copied to a local before all three fields are cleared, so they
                // are reset even though the No callback runs afterwards.
                Action onClickNo = this.onClickNo;
                onHidingOnClickYes = null;
                onShopClosed = null;
                this.onClickNo = null;
                if (onClickNo != null) {
                    onClickNo();
                }
            });
        }

        /// <summary>
        /// Stores the callbacks and clears any leftover hide animation name before calling the base
        /// Show with the callback.
        /// </summary>
        public void Show(Action onShopClosed, Action onHidingOnClickYes, Action onClickNo, Action callback)
        {
            this.onHidingOnClickYes = onHidingOnClickYes;
            this.onShopClosed = onShopClosed;
            this.onClickNo = onClickNo;
            hideAnimName = null;
            Show(callback);
        }

        /// <summary>
        /// 表示処理.
        /// </summary>
        /// <returns>コルーチン.</returns>
        protected override IEnumerator PlayShow()
        {
            string popupAnimName = "PopupWindow@SlideUp";
            popupAnimation.Play(popupAnimName);
            anim.Play("ModalFadeIn");

            // オフセットを戻す
            RemoveOffset();

            // The widget starts transparent, and its alpha follows AlphaAnimationHelper.Value
            // while either animation plays, once more after they finish.
            this.UIWidget.alpha = 0;
            yield return null;

            while ((anim.isPlaying) || (popupAnimation.IsPlaying(popupAnimName)))
            {
                this.UIWidget.alpha = AlphaAnimationHelper.Value;

                yield return null;
            }
            this.UIWidget.alpha = AlphaAnimationHelper.Value;
        }

        /// <summary>
        /// 非表示処理.
        /// </summary>
        /// <returns>コルーチン.</returns>
        protected override IEnumerator PlayHide()
        {
            // The name is read and cleared together, so each hide uses the animation chosen for
            // it; a hide through the base Show path with no button leaves it null.
            string popupAnimName = hideAnimName;
            hideAnimName = null;
            popupAnimation.Play(popupAnimName);
            anim.Play("ModalFadeOut");
            yield return null;

            while (anim.isPlaying || popupAnimation.IsPlaying(popupAnimName))
            {
                this.UIWidget.alpha = AlphaAnimationHelper.Value;
                yield return null;
            }
            // Alpha is forced to 0 once the animations stop, before the offset hides the popup.
            this.UIWidget.alpha = 0;

            // 終わったらオフセットで隠す
            ResetOffset();
        }
    }
}
