/*
 * Adds a modal mask to the full-screen dialog sequence. The ModalMaskController on the same
 * background object is enabled before the base show routine starts and disabled only after the
 * base hide routine completes. Init also sets the transition mode to Normal each time, and
 * SetBaseDepth keeps the mask widget's depth in step with the background.
 */
namespace Landetix.GameComponent.WarField.Controller {
    using System;
    using System.Collections;

    public abstract class FullScreenModalController : FullScreenDialogController {
        #region Fields and Properties

        [UnityEngine.SerializeField]
        private BasicDialogAnimationController basicDialogAnimationController;
        public BasicDialogAnimationController BasicDialogAnimationController { get { return basicDialogAnimationController; } }

        public DialogTransitionMode DialogTransitionMode { get; set; }

        private ModalMaskController fullScreenModalMaskController;

        /// <summary>
        /// Kept apart from the base class flag, so each level runs its own part of Init once.
        /// </summary>
        private bool isModalInitialized = false;

        #endregion

        #region Initialization/Destruction

        // 初期化処理
        protected override void Init() {
            if (isModalInitialized) {
                return;
            }

            isModalInitialized = true;

            base.Init();

            if (this.FullScreenBackgroundGameObject != null) {
                this.fullScreenModalMaskController = this.FullScreenBackgroundGameObject.GetComponent<ModalMaskController>();
            }

            this.DialogTransitionMode = DialogTransitionMode.Normal;
        }

        #endregion

        /// <summary>
        /// The mask widget gets the same depth as the background, so both layers share the base
        /// depth.
        /// </summary>
        public override void SetBaseDepth(int depth) {
            base.SetBaseDepth(depth);
            this.fullScreenModalMaskController.GetComponent<UIWidget>().depth = depth;
        }

        /// <summary>
        /// The mask is enabled before the base routine locks input and hides the HUD, so it stays
        /// active for the whole show sequence.
        /// </summary>
        protected override IEnumerator GetShowRoutine(Action callback) {
            // ダイアログ表示時はModalマスク有効。
            this.fullScreenModalMaskController.Enable = true;

            bool baseRoutineCompleted = false;
            // The yield on StartCoroutine already waits for the base routine; the flag loop also
            // makes sure the base callback has run before this callback fires.
            yield return StartCoroutine(base.GetShowRoutine(() => {
                baseRoutineCompleted = true;
            }));

            while (!baseRoutineCompleted) {
                yield return null;
            }

            if (callback != null) {
                callback();
            }
        }

        /// <summary>
        /// The mask stays enabled until the base routine has restored HUD, footer and input.
        /// </summary>
        protected override IEnumerator GetHideRoutine(Action callback) {
            bool baseRoutineCompleted = false;
            yield return StartCoroutine(base.GetHideRoutine(() => {
                baseRoutineCompleted = true;
            }));

            while (!baseRoutineCompleted) {
                yield return null;
            }

            // ダイアログ非表示時はModalマスク無効。
            this.fullScreenModalMaskController.Enable = false;

            if (callback != null) {
                callback();
            }
        }
    }
}
