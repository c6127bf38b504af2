/*
 * Base dialog with two animation paths. Show and Hide run a named clip through the local
 * PlayAnimation coroutine, while Open and Close go through the base class, whose close animation
 * depends on whether Close or ConfirmedClose was called. isFullyVisible becomes true only when an
 * open or show finishes, and becomes false when hiding or closing starts. Back is ignored unless
 * isFullyVisible is true. From PrepareOpen until OnOpen, InvalidateSelf refreshes rootRect every
 * frame.
 */
using System.Collections;
using UnityEngine;
using Landetix.GameComponent.Common.Sound;
using TeldaRel.Transaction;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.City
{
    /// <summary>
    /// CITYお知らせ（権力）、キャラポップアップ、マイプロフィールのベースクラス。<br/>
    /// </summary>
    public class CityDialogBase : GameDialogBase
    {
        [SerializeField]
        private string showAnimationName = null;

        /// <summary>
        /// hideAnimationNameで再生するアニメーションを、<br/>
        /// オープン時と逆回しで使いまわす場合はtrue
        /// </summary>
        [SerializeField]
        private bool hideAnimationIsReversedShow = false;

        /// <summary>
        /// 非表示化のアニメーション名
        /// </summary>
        [SerializeField]
        private string hideAnimationName = null;

        /// <summary>
        /// お知らせ消化/キャラクター購入ボタンのアニメーション名
        /// </summary>
        [SerializeField]
        private string confirmAnimationName = null;

        [SerializeField]
        private UIRect rootRect = null;

        [SerializeField]
        private bool dontDestroyOnClose = false;

        /// <summary>
        /// 以下のどちらかもfalseでないと、操作してはいけない
        /// ・表示アニメーション中
        /// ・非表示アニメーション中
        /// </summary>
        protected bool isFullyVisible = false;

        /// <summary>
        /// お知らせ消化のためにポップアップを閉じようとしたらいつものCloseを使わず、<br/>
        /// お知らせ消化用のConfirmedCloseを使うと、この値がtrueになる。
        /// </summary>
        protected bool confirmedClose = false;

        /// <summary>
        /// このポップアップを表示にします。
        /// </summary>
        /// <param name="onShowFinished">アニメーション終了後に呼び出したい処理</param>
        public void Show(System.Action onShowFinished = null)
        {
            // Starts from an empty delegate so the += below still works when onShowFinished is
            // null. Delegates run in the order they were added, so isFullyVisible is already true
            // when the caller's callback runs.
            var onAnimationFinish = new System.Action(() => { });
            onAnimationFinish += new System.Action(() =>
            {
                isFullyVisible = true;
            });
            onAnimationFinish += onShowFinished;

            // If the object has no Animation component, PlayAnimation does nothing, and neither
            // the flag change nor the callback runs.
            StartCoroutine(PlayAnimation(GetComponent<Animation>(), showAnimationName, false, onAnimationFinish));            
        }

        /// <summary>
        /// このポップアップを非表示にします。
        /// </summary>
        /// <param name="onHideFinished">アニメーション終了後に呼び出したい処理</param>
        public void Hide(System.Action onHideFinished = null)
        {
            var onAnimationFinish = new System.Action(() => { });
            onAnimationFinish += new System.Action(() =>
            {
                isFullyVisible = false;
            });
            onAnimationFinish += onHideFinished;

            // When the flag is set, the show clip is played from its end back to its start instead
            // of playing a separate hide clip.
            if (hideAnimationIsReversedShow)
            {
                StartCoroutine(PlayAnimation(GetComponent<Animation>(), showAnimationName, true, onAnimationFinish));
            }
            else
            {
                StartCoroutine(PlayAnimation(GetComponent<Animation>(), hideAnimationName, false, onAnimationFinish));
            }
        }

        /// <summary>
        /// ポップアップを閉じます。
        /// ×やBackボタンの場合はこちらを呼び出します
        /// </summary>
        public override void Close()
        {
            // The flag is read later by CloseEffect to choose the normal close animation.
            confirmedClose = false;
            CloseImpl(true);
        }

        /// <summary>
        /// お知らせの確認や、キャラクター購入などポップアップ内のボタンで閉じる場合、<br/>
        /// こちらを呼び出します。閉じ方のアニメーションが変わるため。
        /// </summary>
        public virtual void ConfirmedClose()
        {
            // The flag makes CloseEffect play confirmAnimationName forward instead of the usual
            // close animation.
            confirmedClose = true;
            CloseImpl(true);
        }

        /// <summary>
        /// 端末のBackボタンが押された時の処理。
        /// 表示・非表示アニメーションが再生されていないならCloseが呼ばれます。
        /// </summary>
        public override void Back()
        {
            if (isFullyVisible)
            {
                base.Back();
            }
        }

        protected override void CloseEffect(System.Action callback)
        {
            // Runs a pending open-finish callback once and clears it before closing, so it is not
            // left waiting after the open is cut short.
            if (OnOpenAnimationFinish != null)
            {
                OnOpenAnimationFinish();
                OnOpenAnimationFinish = null;
            }

            // Stops a coroutine started by the name PlayOpenAnimation, so an opening that was
            // interrupted does not run at the same time as the close.
            StopCoroutine("PlayOpenAnimation");

            if (confirmedClose)
            {
                // Saves the base close settings and swaps in the confirm clip, played forward. The
                // finish callback puts the saved settings back before calling callback, so the
                // next plain Close uses the usual animation again.
                var origCloseAnimationName = CloseAnimationName;
                var origPlayBackwards = PlayBackwardsOpenAnimationForClose;

                CloseAnimationName = confirmAnimationName;
                PlayBackwardsOpenAnimationForClose = false;

                OnCloseAnimationFinish = () =>
                {
                    CloseAnimationName = origCloseAnimationName;
                    PlayBackwardsOpenAnimationForClose = origPlayBackwards;

                    callback();
                };
            }
            else
            {
                OnCloseAnimationFinish = callback;
            }

            StartCoroutine("PlayCloseAnimation");
        }

        protected override void PrepareOpen()
        {
            base.PrepareOpen();
            // InvalidateSelf loops forever, so it runs until OnOpen stops it.
            StartCoroutine("InvalidateSelf");
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            isFullyVisible = true;
            StopCoroutine("InvalidateSelf");
        }

        protected override void OnClose()
        {
            // Releases the touch guard held under CloseTouchGuardKey before the object is
            // destroyed.
            TouchGuardManager.Unguard(CloseTouchGuardKey);

            // With dontDestroyOnClose set, the object stays alive so the same dialog can be shown
            // again. Unity's Destroy takes effect after the current frame, so OnDialogClosed below
            // still runs.
            if (!this.dontDestroyOnClose)
            {
                Destroy(gameObject);
            }

            if (OnDialogClosed != null)
            {
                OnDialogClosed();
            }
        }

        protected override void PrepareClose()
        {
            // The flag is cleared before the base close begins, so Back is ignored for the whole
            // closing animation.
            isFullyVisible = false;
            base.PrepareClose();
        }

        protected virtual void PlayConfirmAnimation()
        {
            // Uses OnCloseAnimationFinish as its completion callback, so this only has an effect
            // after CloseEffect has assigned that callback.
            StartCoroutine(PlayAnimation(GetComponent<Animation>(), confirmAnimationName, false, OnCloseAnimationFinish));
        }

        /// <summary>
        /// ユニティエディタにて子の位置やUITextureのサイズを変更した状態でも、表示アニメーションの終了時、<br/>
        /// 親有りで位置やスケールが反映されていないのを防ぐために毎フレーム再計算
        /// </summary>
        private IEnumerator InvalidateSelf()
        {
            while (true)
            {
                if (rootRect != null)
                {
                    rootRect.Invalidate(true);
                }
                yield return null;
            }
        }

        /// <summary>
        /// Stops every clip on the component, sets the named clip's start point and direction, and
        /// samples it so the first frame applies at once. Forward starts at normalizedTime 0 with
        /// speed 1. Backward starts at 1 with speed -1, so it ends at the first frame. If no clip
        /// has that name, IsPlaying is false and the callback runs right after Play.
        /// </summary>
        private IEnumerator PlayAnimation(Animation animation, string animationName, bool playBackwards, System.Action onAnimationFinished)
        {
            if (animation != null)
            {
                animation.Stop();

                var state = animation[animationName];
                if (state != null)
                {
                    if (playBackwards == false)
                    {
                        state.normalizedTime = 0;
                        state.speed = 1;
                    }
                    else
                    {
                        state.normalizedTime = 1;
                        state.speed = -1;
                    }
                    state.weight = 1;
                    state.enabled = true;
                }
                else
                {
                    Debug.LogWarning(string.Format("could not find animation with name=[{0}]", animationName));
                }

                animation.Sample();
                animation.Play();

                if (rootRect != null)
                {
                    rootRect.Invalidate(true);
                }

                // Waits one frame at a time until the clip ends, refreshing rootRect after each
                // frame so that layout follows the animated transforms.
                while (animation.IsPlaying(animationName))
                {
                    yield return null;
                    if (rootRect != null)
                    {
                        rootRect.Invalidate(true);
                    }
                }

                if (onAnimationFinished != null)
                {
                    onAnimationFinished();
                }
            }
        }
    }
}
