/// <summary>
/// NPC街道画面のオーバレイコントローラーです
/// </summary>

using System;
using System.Collections;
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;

namespace Landetix.GameComponent.NPCWarField.Controller
{
    /// <summary>
    /// Shows one dialog at a time over a backdrop. Open hides the footer if it is shown, plays the
    /// backdrop's open animation, then creates and opens the dialog, and Close reverses these
    /// steps. The State field rejects calls that overlap, and touch is guarded while each
    /// transition runs.
    /// </summary>
    public class NPCOveralyController : GameBehaviour
    {
        /// <summary>
        /// ダイアログの状態
        /// </summary>
        private enum State
        {
            /// <summary>
            /// Opening and Closing cover the time spent in footer and backdrop animations, during
            /// which both Open and Close refuse to act.
            /// </summary>
            Opening,
            Opened,
            Closing,
            Closed,
        }

        /// <summary>
        /// ダイアログの背面に表示される幕
        /// </summary>
        [Serializable]
        public class OverlayBase
        {
            /// <summary>
            /// This object must carry both a UIWidget and an Animation, or Initialize throws.
            /// </summary>
            [SerializeField] private GameObject baseObject;
            /// <summary>
            /// If a name has no matching clip in the Animation, the transition finishes at once
            /// with no animation.
            /// </summary>
            [SerializeField] private string openAnimationName;
            [SerializeField] private string closeAnimationName;

            private UIWidget widget;
            private Animation animation;

            /// <summary>
            /// 初期化する
            /// </summary>
            public void Initialize()
            {
                widget = baseObject.GetComponent<UIWidget>();
                animation = baseObject.GetComponent<Animation>();
                if (widget == null || animation == null)
                {
                    throw new Exception("OverlayBase must have UIWidget and Animation");
                }

                // The backdrop starts fully transparent and inactive, so it stays hidden until
                // Show activates it.
                widget.alpha = 0;
                baseObject.SetActive(false);
            }

            /// <summary>
            /// オーバレイを表示する
            /// </summary>
            public IEnumerator Show(Action callback = null)
            {
                // Show and Hide do their setup as soon as they are called, but the animation plays
                // only once the returned enumerator is passed to StartCoroutine.
                baseObject.SetActive(true);
                return PlayAnimation(openAnimationName, callback);
            }

            /// <summary>
            /// オーバレイを非表示にする
            /// </summary>
            public IEnumerator Hide(Action callback = null)
            {
                // The lambda is appended to the caller's callback, so the caller's code runs first
                // and the object is deactivated afterwards; with a null callback this lambda is
                // all that runs.
                callback += () => baseObject.SetActive(false);
                return PlayAnimation(closeAnimationName, callback);
            }

            /// <summary>
            /// アニメーションを再生する
            /// </summary>
            private IEnumerator PlayAnimation(string name, Action callback = null)
            {
                AnimationState state = animation[name];
                if (state == null)
                {
                    if (callback != null)
                    {
                        callback();
                    }
                    yield break;
                }

                // Rewinding to the start and sampling applies the first frame before Play, so a
                // clip that has played before starts again from its beginning.
                state.normalizedTime = 0.0f;
                state.speed = 1.0f;
                state.weight = 1.0f;
                state.enabled = true;
                animation.Sample();

                animation.Play(name);
                // This checks once per frame, and the callback fires on the first frame in which
                // the clip is no longer playing.
                while (animation.IsPlaying(name))
                {
                    yield return null;
                }

                if (callback != null)
                {
                    callback();
                }
            }
        }

        [SerializeField] private OverlayBase overlayBase;

        private GameDialogBase currentDialog;
        private State state;
        private bool isFooterVisible = true; // ダイアログ表示時にフッターを消したかどうかを管理する

        private void Awake()
        {
            this.overlayBase.Initialize();

            this.currentDialog = null;
            this.state = State.Closed;
        }

        /// <summary>
        /// ダイアログを表示する
        /// </summary>
        public void Open(GameDialogBase dialogPrefab, Action<GameDialogBase> initializer = null)
        {
            // Only a fully closed overlay can open; a click during an animation or while a dialog
            // is up is logged and ignored, and the current dialog is left as it is.
            if (this.state != State.Closed)
            {
                Debug.Log(string.Format("Dialog state is not [Closed]. [state:{0}]", this.state));
                return;
            }

            this.state = State.Opening;
            TouchGuardManager.Guard("OverlayController.Open");

            Action callback = () =>
            {
                StartCoroutine(
                    overlayBase.Show(
                        () =>
                        {
                            // The dialog is created as a child of this object, and only after the
                            // backdrop's open animation has ended.
                            currentDialog = GameDialogFactory.CreateDialog<GameDialogBase>(gameObject, dialogPrefab.gameObject);

                            if (initializer != null)
                            {
                                // The initializer runs before Open, so any settings it makes are
                                // in place when the dialog first shows.
                                initializer(currentDialog);
                            }

                            this.currentDialog.Open();
                            this.state = State.Opened;
                            TouchGuardManager.Unguard("OverlayController.Open");
                        }
                    )
                );
            };

            // The footer's state is captured here and read in Close, so the footer is shown again
            // only if it was active when this dialog opened.
            this.isFooterVisible = HudManager.Footer.gameObject.activeSelf;
            if (this.isFooterVisible)
            {
                HudManager.Footer.Hide(callback, false);
            }
            else
            {
                // When the footer is already hidden, the backdrop starts straight away without
                // waiting for a footer animation.
                callback();
            }
        }

        /// <summary>
        /// ダイアログを閉じる
        /// </summary>
        public void Close()
        {
            if (this.state != State.Opened)
            {
                Debug.Log(string.Format("Dialog state is not [Opened]. [state:{0}]", this.state));
                return;
            }

            this.state = State.Closing;
            TouchGuardManager.Guard("OverlayController.Close");

            // The dialog is closed and released before the backdrop hides, and currentDialog stays
            // null until the next Open.
            this.currentDialog.Close();
            this.currentDialog = null;

            StartCoroutine(
                overlayBase.Hide(
                    () =>
                    {
                        if (this.isFooterVisible)
                        {
                            HudManager.Footer.Show(HudMode.NPCWarField, false);
                        }

                        // Closed is set only after the hide animation and the footer restore, so a
                        // new Open cannot start while the backdrop is still fading out.
                        this.state = State.Closed;
                        TouchGuardManager.Unguard("OverlayController.Close");
                    }
                )
            );
        }
    }
}
