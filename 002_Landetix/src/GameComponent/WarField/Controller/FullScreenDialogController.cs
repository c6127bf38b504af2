/*
 * Base for full-screen dialogs that wraps a subclass's PlayShow/PlayHide animations in a shared
 * show and hide sequence. Showing locks input through the UIRootController, optionally hides HUD
 * and footer and waits for both, optionally prepares the full-screen background, runs PlayShow,
 * then unlocks input and calls back. Hiding runs in mirror order, with the background fade running
 * alongside PlayHide. Six flags control the optional steps; Init resets them all to false, so
 * callers must set them after Init. The background controller is shared state, found under the
 * UIRoot, and exists only when a background object is found.
 */
namespace Landetix.GameComponent.WarField.Controller {

    using System;
    using System.Collections;
    using UnityEngine;
    
    public abstract class FullScreenDialogController : DialogControllerBase {
        #region Fields and Properties

        [SerializeField]
        protected GameObject FullScreenBackgroundGameObject;

        /// <summary>
        /// Guards Init so repeated calls return at once; the derived modal class keeps its own
        /// separate flag.
        /// </summary>
        private bool isFullScreenInitialized = false;

        // BGパーツの制御クラス
        private FullScreenBackgroundController backgroundController;

        // UIRootコントローラー
        protected UIRootController UIRootController;

        // ダイアログ表示時に背景を表示するか否か
        public bool ShowBackgroundOnShow { get; set; }
        // ダイアログ非表示時に背景を非表示にするか否か
        public bool HideBackgroundOnHide { get; set; }

        // ダイアログ表示前に他UIを非表示にするか否か
        public bool HideHudBeforeShow { get; set; }

        // ダイアログ非表示後に他UIを表示するか否か
        public bool ShowHudAfterHide { get; set; }

        // ダイアログ表示前にフッターを非表示にするか否か
        public bool HideFooterBeforeShow { get; set; }

        // ダイアログ非表示後にフッターを表示するか否か
        public bool ShowFooterAfterHide { get; set; }

        #endregion

        #region Initialization/Destruction

        // 初期化処理
        protected override void Init() {
            if (isFullScreenInitialized) {
                return;
            }

            isFullScreenInitialized = true;

            base.Init();

            // Requires a UIRoot among the ancestors. The inspector value wins, and the child named
            // FullScreenBackground is used only as a fallback.
            UIRoot uiRoot = GetComponentInParent<UIRoot>();
            UIRootController = uiRoot.GetComponent<UIRootController>();

            if (FullScreenBackgroundGameObject == null) {
                Transform fullScreenBackgroundTransform = uiRoot.transform.Find("FullScreenBackground");
                if (fullScreenBackgroundTransform != null) {
                    FullScreenBackgroundGameObject = fullScreenBackgroundTransform.gameObject;
                }
            }

            // backgroundController is assigned only here, and only when a background object was
            // found.
            if (FullScreenBackgroundGameObject != null) {
                this.backgroundController = this.FullScreenBackgroundGameObject.GetComponent<FullScreenBackgroundController>();
            }

            // 背景処理をデフォルトオフに。
            ShowBackgroundOnShow = false;
            HideBackgroundOnHide = false;

            // UI表示処理もデフォルトオフ。
            HideHudBeforeShow = false;
            ShowHudAfterHide = false;
            HideFooterBeforeShow = false;
            ShowFooterAfterHide = false;
        }

        #endregion

        /// <summary>
        /// Forwards the depth to the background controller; the modal subclass adds its mask layer
        /// on top of this.
        /// </summary>
        public virtual void SetBaseDepth(int depth) {
            this.backgroundController.SetBaseDepth(depth);
        }

        /// <summary>
        /// Input stays locked for the whole sequence, so handlers that check IsInputLocked ignore
        /// clicks until the final unlock. The HUD and footer hides start together and waitCount
        /// counts the pending completions: with both flags on it reaches 2, and the loop resumes
        /// only after both callbacks have run.
        /// </summary>
        protected override IEnumerator GetShowRoutine(Action callback) {
            this.UIRootController.LockInput();

            int waitCount = 0;

            if (HideHudBeforeShow) {
                ++waitCount;
                this.UIRootController.HideHud(() => --waitCount);
            }

            if (HideFooterBeforeShow) {
                ++waitCount;
                // フッターを非表示にする。
                this.UIRootController.HideButtons(() => --waitCount);
            }

            while (waitCount > 0) {
                yield return null;
            }

            // Only onPrepared is awaited here, so the background's own fade-in keeps running while
            // PlayShow starts.
            if (ShowBackgroundOnShow) {
                // Background周りの準備ができるまで待つ。
                bool preparingBackground = true;
                ShowBackground(() => {
                    preparingBackground = false;
                }, null);

                while (preparingBackground) {
                    yield return null;
                }
            }

            yield return StartCoroutine(PlayShow());

            yield return null; // ワンクッション挟む。

            this.UIRootController.UnlockInput();

            if (callback != null) {
                callback();
            }
        }

        /// <summary>
        /// The background hide is started without waiting, so it runs alongside PlayHide. HUD and
        /// footer come back only after PlayHide finishes; both start together and are counted the
        /// same way as in the show routine.
        /// </summary>
        protected override IEnumerator GetHideRoutine(Action callback) {
            this.UIRootController.LockInput();

            if (HideBackgroundOnHide) {
                HideBackground(null);
            }

            yield return StartCoroutine(PlayHide());

            int waitCount = 0;

            if (ShowHudAfterHide) {
                ++waitCount;
                this.UIRootController.ShowHud(() => --waitCount);
            }

            if (ShowFooterAfterHide) {
                ++waitCount;
                this.UIRootController.ShowButtons(() => --waitCount);
            }

            while (waitCount > 0) {
                yield return null;
            }

            yield return null; // ワンクッション挟む。
            this.UIRootController.UnlockInput();

            if (callback != null) {
                callback();
            }
        }

        protected virtual void ShowBackground(Action onPrepared, Action callback) {
            StartCoroutine(GetShowBackgroundRoutine(onPrepared, callback));
        }

        /// <summary>
        /// If the background is already visible, both callbacks fire immediately and no texture is
        /// prepared. Otherwise onPrepared runs once the texture exists, and callback runs only
        /// after the background's own show has finished.
        /// </summary>
        protected virtual IEnumerator GetShowBackgroundRoutine(Action onPrepared, Action callback) {
            if (!this.backgroundController.IsHidden) {
                if (onPrepared != null) {
                    onPrepared();
                }

                if (callback != null) {
                    callback();
                }

                yield break;
            }

            // 背景のための画像生成が終わるまで待つ必要がある。
            bool backgroundPrepared = false;
            StartCoroutine(this.backgroundController.PrepareTexture(() => {
                backgroundPrepared = true;
            }));

            while (!backgroundPrepared) {
                yield return null;
            }

            if (onPrepared != null) {
                onPrepared();
            }

            int waitCount = 1;
            this.backgroundController.Show(() => {
                --waitCount;
            });

            while (waitCount > 0) {
                yield return null;
            }

            if (callback != null) {
                callback();
            }
        }

        protected virtual void HideBackground(Action callback) {
            StartCoroutine(GetHideBackgroundRoutine(callback));
        }

        /// <summary>
        /// Waits for the background hide to finish before ClearTexture, so the texture is released
        /// only once it is no longer on screen.
        /// </summary>
        protected virtual IEnumerator GetHideBackgroundRoutine(Action callback) {
            int waitCount = 1;

            this.backgroundController.Hide(() => {
                --waitCount;
            });

            while (waitCount > 0) {
                yield return null;
            }

            // 使った画像を開放する。
            this.backgroundController.ClearTexture();

            if (callback != null) {
                callback();
            }
        }
    }
}
