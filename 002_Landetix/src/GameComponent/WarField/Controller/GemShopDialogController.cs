/*
 * Hosts the shop's GemShopDialog inside the full-screen modal sequence. PlayShow opens a
 * GemShopDialog from the prefab with its own close button, sounds, colour filter and input
 * blocking turned off, then fades this wrapper in with the ModalFadeIn clip. Closing goes through
 * OnClickClose, which is reached from the wrapper's close button, Back, or the inner dialog's
 * close callback. That path hides without touching background, HUD or footer, then runs the stored
 * close action. PlayHide closes the inner dialog and waits for both of its close signals and for
 * the fade-out clip.
 */
using System;
using System.Collections;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Shop;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller {
    public class GemShopDialogController : FullScreenModalController {
        #region Fields and Properties

        [SerializeField]
        private GameObject gemShopDialogPrefab;

        private GemShopDialog gemShopDialog;

        private Animation anim;

        private Action onClickClose;

        private bool isGemShopDialogClosed;

        #endregion

        #region Initialization/Destruction

        protected override void Start() {
            base.Start();

            // Requires a child named CloseButton with a ButtonController below it; the unsubscribe
            // is queued on destroy.
            Transform closeButtonTransform = this.transform.FindChild("CloseButton");
            ButtonController closeButtonController = closeButtonTransform.GetComponentInChildren<ButtonController>();

            closeButtonController.Click += this.OnClickClose;

            this.destroy += () => {
                closeButtonController.Click -= this.OnClickClose;
            };

            this.anim = this.GetComponentInChildren<Animation>();
        }

        public void Initialize(WarFieldController warFieldController) {

        }

        #endregion

        #region Update

        public override void Back() {
            this.OnClickClose();
        }

        /// <summary>
        /// Ignored while input is locked. The three flags are forced off on this path, so closing
        /// here neither hides the background nor brings HUD and footer back, whatever the caller
        /// set.
        /// </summary>
        private void OnClickClose() {
            if (this.UIRootController.IsInputLocked) {
                return;
            }

            this.HideBackgroundOnHide = false;
            this.ShowHudAfterHide = false;
            this.ShowFooterAfterHide = false;
            this.Hide(() => {
                Action callbackAction = this.onClickClose;
                this.onClickClose = null;
                callbackAction();
            });
        }

        #endregion

        #region Control

        /// <summary>
        /// A null close action is replaced with an empty one, so the hide callback in OnClickClose
        /// can invoke it without a check.
        /// </summary>
        public void Show(Action onClickClose, Action callback) {
            if (onClickClose == null) {
                onClickClose = () => { };
            }

            this.onClickClose = onClickClose;
            base.Show(callback);
        }

        #endregion

        #region Control (Internal)

        protected override IEnumerator PlayShow() {
            // The inner dialog is created under this GameObject on every show and is set to be
            // destroyed on close, so each show works with a fresh instance.
            var gemShopDialog = GameDialogFactory.OpenDialog<GemShopDialog>(base.gameObject, this.gemShopDialogPrefab.gameObject);

            this.gemShopDialog = gemShopDialog;

            gemShopDialog.ShowCloseButton = false;
            gemShopDialog.SeOnOpen = null;
            gemShopDialog.SeOnClose = null;
            gemShopDialog.DestroyOnClose = true;
            gemShopDialog.BgColorFilterActive = false;
            gemShopDialog.BlockInput = false;

            this.isGemShopDialogClosed = false;

            // Two separate signals are tracked: OnDialogCloseAction sets the closed flag, and the
            // close callback clears the reference. PlayHide waits for both.
            gemShopDialog.OnDialogCloseAction = () => {
                this.isGemShopDialogClosed = true;
            };

            gemShopDialog.SetOnCloseCallBack(() => {
                this.gemShopDialog = null;

                // (保険として)GemShopDialogが非表示になるか否かに関わらず閉じます。
                this.OnClickClose();
            });

            // While the clip plays, alpha is copied from AlphaAnimationHelper.Value each frame,
            // and once more afterwards, so the widget ends at the clip's final value.
            this.anim.Play("ModalFadeIn");

            // 表示完了までヴェールを外した状態で表示します。
            this.RemoveOffset();
            this.UIWidget.alpha = 0f;

            yield return null;

            while (this.anim.isPlaying) {
                this.UIWidget.alpha = AlphaAnimationHelper.Value;
                yield return null;
            }

            this.UIWidget.alpha = AlphaAnimationHelper.Value;
        }

        /// <summary>
        /// Close is requested only if the inner dialog still exists; if it closed itself first, its
        /// close callback has already cleared the reference.
        /// </summary>
        protected override IEnumerator PlayHide() {
            if (this.gemShopDialog != null) {
                this.gemShopDialog.Close();
            }

            this.anim.Play("ModalFadeOut");

            yield return null;

            // 注：ジェムショップダイアログが閉じきるまで待つ。
            while (this.anim.isPlaying || this.gemShopDialog != null || !this.isGemShopDialogClosed) {
                this.UIWidget.alpha = AlphaAnimationHelper.Value;
                yield return null;
            }

            // Alpha is set to 0 explicitly once every wait condition has cleared.
            this.UIWidget.alpha = 0f;

            // 次のアニメーションが再生される前にヴェールを掛けます。
            // 注：なお、これにより次のダイアログの初期状態がヴェールが掛かった状態になります。
            this.ResetOffset();
        }

        #endregion
    }
}
