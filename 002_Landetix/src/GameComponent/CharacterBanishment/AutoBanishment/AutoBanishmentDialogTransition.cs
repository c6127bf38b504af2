/*
 * Animates a dialog that switches between a confirmation view and a result view. Each public
 * method starts a coroutine that plays the background fade clip on dialogAnimation and a slide
 * clip on contentAnimation at the same time, counts them down to zero, and only then runs the
 * caller's callback. Open and Close each play one direction. ShowResult and ShowConfirmation play
 * a close, swap which labels and buttons are visible while hidden, and then play an open. The
 * component does not stop one transition from overlapping another, so callers order them through
 * the callbacks. Initialize should run first so that the root starts at alpha 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.CharacterBanishment.AutoBanishment
{
    /// <summary>
    /// キャラ入れ替えダイアログのアニメーション制御コンポーネント
    /// </summary>
    public class AutoBanishmentDialogTransition : GameBehaviour
    {
        /// <summary>背景のアニメーション</summary>
        [SerializeField]
        private Animation dialogAnimation;

        /// <summary>中の文章やボタンのアニメーション</summary>
        [SerializeField]
        private Animation contentAnimation;

        /// <summary>確認の文字</summary>
        [SerializeField]
        private UILabel confirmationTitleLabel;

        /// <summary>結果の文字</summary>
        [SerializeField]
        private UILabel resultTitleLabel;

        /// <summary>確認ボタンのウィジェット</summary>
        [SerializeField]
        private UIWidget confirmationButtonsWidget;

        /// <summary>結果レイアウトのウィジェット</summary>
        [SerializeField]
        private UIWidget resultButtonsWidget;

        /// <summary>はいボタンのウィジェット</summary>
        [SerializeField]
        private UIWidget okButtonWidget;

        /// <summary>いいえボタンのウィジェット</summary>
        [SerializeField]
        private UIWidget cancelButtonWidget;

        /// <summary>閉じるボタンのウィジェット</summary>
        [SerializeField]
        private UIWidget closeButtonWidget;

        /// <summary>確認の文章</summary>
        [SerializeField]
        private UILabel confirmationMessageLabel;

        /// <summary>結果の文章</summary>
        [SerializeField]
        private UILabel resultMessageLabel;

        /// <summary>フェードのアニメーション名</summary>
        private string fadeClipName = "FullScreenDialogFade";

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // Makes the whole dialog invisible until a fade-in raises it. This needs an
            // AnimatedAlpha component on this GameObject, or GetComponent returns null and this
            // line throws.
            GetComponent<AnimatedAlpha>().alpha = 0;
        }

        /// <summary>
        /// アニメーションを再生する
        /// </summary>
        /// <param name="animationName">再生したいアニメーション</param>
        /// <param name="animationClipName">アニメーションクリップの名前</param>
        /// <param name="callback">
        /// アニメーション再生の終了時に呼ばれる
        /// ストップされたときは呼ばれない
        /// </param>
        private void PlayAnimation(Animation animationName, string animationClipName, Action callback)
        {
            // Runs on this MonoBehaviour, so deactivating this GameObject stops the routine, and
            // then the callback is never invoked.
            StartCoroutine(PlayAnimationRoutine(animationName, animationClipName, callback));
        }

        /// <summary>
        /// アニメーション再生
        /// </summary>
        /// <param name="animationName">再生したいアニメーション</param>
        /// <param name="animationClipName">Play関数に投げるクリップの名前</param>
        /// <param name="callback">再生完了後に呼び出されるコールバック</param>
        /// <returns>コルーチン</returns>
        private IEnumerator PlayAnimationRoutine(Animation animationName, string animationClipName, Action callback)
        {
            // If the clip is not on this Animation, IsPlaying returns false. The loop below is
            // then skipped and the callback runs at once, inside the PlayAnimation call itself.
            animationName.Play(animationClipName);
            // The loop exits when the component is disabled or the clip is no longer playing,
            // whether it finished or was stopped. The callback below runs in either case.
            while (animationName.enabled && animationName.IsPlaying(animationClipName))
            {
                // Checks once per frame.
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }


        /// <summary>
        /// ダイアログを開く
        /// </summary>
        /// <param name="callback">終了後のコールバック</param>
        public void Open(Action callback)
        {
            StartCoroutine(OpenRoutine(callback));
        }

        /// <summary>
        /// 開く演出
        /// </summary>
        /// <param name="callback">終了後のコールバック</param>
        /// <returns>コルーチン</returns>
        private IEnumerator OpenRoutine(Action callback)
        {
            // The state comes from this GameObject's own Animation component, but the clip is
            // played on dialogAnimation. The time and speed set here shape that playback only when
            // both are the same component. The indexer returns null for an unknown clip name,
            // which would throw on the next line.
            string clipName = this.fadeClipName;
            AnimationState state = this.GetComponent<Animation>()[clipName];
            // Time 0 with speed 1 plays the fade forward from its first frame, which is the
            // fade-in.
            state.time = 0;
            state.speed = 1;


            // 初期状態のアルファ設定
            // 確認とはい・いいえを表示、結果と閉じるを非表示
            confirmationTitleLabel.GetComponent<AnimatedAlpha>().alpha = 1.0f;
            // Alphas are reset as well as active flags, because ShowResultRoutine leaves the
            // confirmation parts at alpha 0.
            confirmationMessageLabel.GetComponent<AnimatedAlpha>().alpha = 1.0f;
            resultTitleLabel.GetComponent<AnimatedAlpha>().alpha = 0.0f;
            resultMessageLabel.GetComponent<AnimatedAlpha>().alpha = 0.0f;
            confirmationButtonsWidget.GetComponent<AnimatedAlpha>().alpha = 1.0f;
            resultButtonsWidget.GetComponent<AnimatedAlpha>().alpha = 0.0f;

            // 確認とはい・いいえを表示、結果と閉じるを消す
            confirmationTitleLabel.gameObject.SetActive(true);
            resultTitleLabel.gameObject.SetActive(false);

            confirmationMessageLabel.gameObject.SetActive(true);
            resultMessageLabel.gameObject.SetActive(false);

            // Only the result-side close button is toggled here. The result button group is hidden
            // through its alpha above.
            okButtonWidget.gameObject.SetActive(true);
            cancelButtonWidget.gameObject.SetActive(true);
            closeButtonWidget.gameObject.SetActive(false);



            // One count for each animation started below. Each completion callback subtracts one,
            // and the loop waits until both are done. The callbacks run on the main thread through
            // coroutines, so the decrements do not race.
            int waitCount = 2;
            //背景のアニメーション
            this.PlayAnimation(dialogAnimation, clipName, () =>
            {
                waitCount--;
            });

            //ボタン等のアニメーション
            this.PlayAnimation(contentAnimation, "SlideUp", () =>
            {
                waitCount--;
            });

            // If either PlayAnimation coroutine is stopped before it calls back, this wait never
            // ends and the callback is never reached.
            while (waitCount > 0)
            {
                yield return null;
            }

            // Runs only after both the fade and the slide have finished.
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// ダイアログを閉じる
        /// </summary>
        /// <param name="callback">終了後のコールバック</param>
        public void Close(Action callback)
        {
            StartCoroutine(CloseRoutine(callback));
        }

        /// <summary>
        /// 閉じる演出
        /// </summary>
        /// <param name="callback">終了後のコールバック</param>
        /// <returns>コルーチン</returns>
        private IEnumerator CloseRoutine(Action callback)
        {
            string clipName = this.fadeClipName;
            AnimationState state = this.GetComponent<Animation>()[clipName];
            // normalizedTime 1 with speed -1 starts at the clip's last frame and plays it
            // backwards to the start. This reuses the fade-in clip as the fade-out.
            state.normalizedTime = 1.0f;
            state.speed = -1;

            int waitCount = 2;
            //背景のアニメーション
            this.PlayAnimation(dialogAnimation, clipName, () =>
            {
                waitCount--;
            });

            // The content slides down at the same time as the background fades out.
            this.PlayAnimation(contentAnimation, "SlideDown", () =>
            {
                waitCount--;
            });



            while (waitCount > 0)
            {
                yield return null;
            }

            // When this runs, the dialog has finished its closing animation. It is not deactivated
            // or destroyed here.
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// 交換結果を表示する
        /// </summary>
        /// <param name="resultMessage">交換結果</param>
        /// <param name="callback">終了後のコールバック</param>
        public void ShowResult(string resultMessage, Action callback)
        {
            StartCoroutine(ShowResultRoutine(resultMessage, callback));
        }

        /// <summary>
        /// 交換結果を表示する演出
        /// </summary>
        /// <param name="resultMessage">交換結果</param>
        /// <param name="callback">終了後のコールバック</param>
        /// <returns>コルーチン</returns>
        private IEnumerator ShowResultRoutine(string resultMessage, Action callback)
        {
            string clipName = this.fadeClipName;
            AnimationState state = this.GetComponent<Animation>()[clipName];
            // The routine first plays the same reverse fade as CloseRoutine, to hide the
            // confirmation view.
            state.normalizedTime = 1.0f;
            state.speed = -1;

            #region FullScreenDialog Close
            // The count goes up before each animation starts, so a callback that fires
            // synchronously cannot leave it wrong. For example: 0 becomes 1, an immediate callback
            // brings it to 0, the next increment makes it 1, a second immediate callback makes it
            // 0, and the wait loop is skipped.
            int waitCount = 0;
            waitCount++;

            this.PlayAnimation(dialogAnimation, clipName, () =>
            {
                waitCount--;
            });

            waitCount++;
            this.PlayAnimation(contentAnimation, "SlideDown", () =>
            {
                waitCount--;
            });
            while (waitCount > 0)
            {
                yield return null;
            }
            #endregion

            //交換メッセージ差し込み
            resultMessageLabel.text = resultMessage;

            // アルファ調整
            // 確認とはい・いいえを消して、結果と閉じるを表示
            confirmationTitleLabel.GetComponent<AnimatedAlpha>().alpha = 0.0f;
            // The opposite of the setup in OpenRoutine: confirmation parts go to alpha 0 and
            // result parts to 1.
            confirmationMessageLabel.GetComponent<AnimatedAlpha>().alpha = 0.0f;
            resultTitleLabel.GetComponent<AnimatedAlpha>().alpha = 1.0f;
            resultMessageLabel.GetComponent<AnimatedAlpha>().alpha = 1.0f;
            confirmationButtonsWidget.GetComponent<AnimatedAlpha>().alpha = 0.0f;
            resultButtonsWidget.GetComponent<AnimatedAlpha>().alpha = 1.0f;

            // 表示切り替え
            // 確認とはい・いいえを消して、結果と閉じるを表示
            confirmationTitleLabel.gameObject.SetActive(false);
            resultTitleLabel.gameObject.SetActive(true);

            confirmationMessageLabel.gameObject.SetActive(false);
            resultMessageLabel.gameObject.SetActive(true);

            // The yes and no buttons are hidden and the close button is shown.
            okButtonWidget.gameObject.SetActive(false);
            cancelButtonWidget.gameObject.SetActive(false);
            closeButtonWidget.gameObject.SetActive(true);


            #region FullScreenDialog Open
            // The same state object is turned back to forward playback from the start, so the
            // reopen fades in.
            state.normalizedTime = 0f;
            state.speed = 1;

            // The counter is reset before the reopen. The close phase above has already driven it
            // to 0.
            waitCount = 0;
            waitCount++;

            this.PlayAnimation(dialogAnimation, clipName, () =>
            {
                waitCount--;
            });

            waitCount++;
            //ボタン等のアニメーション
            this.PlayAnimation(contentAnimation, "SlideUp", () =>
            {
                waitCount--;
            });

            while (waitCount > 0)
            {
                yield return null;
            }
            #endregion

            // Runs only after the result view has fully faded and slid back in.
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// 確認ダイアログを表示する
        /// </summary>
        /// <param name="onHidden">画面が切り替わった途中で呼ばれる</param>
        /// <param name="callback">終了後のコールバック</param>
        public void ShowConfirmation(Action onHidden, Action callback)
        {
            StartCoroutine(ShowConfirmationRoutine(onHidden, callback));
        }

        /// <summary>
        /// 確認ダイアログを表示する
        /// </summary>
        /// <param name="onHidden">画面が切り替わった途中で呼ばれる</param>
        /// <param name="callback">終了後のコールバック</param>
        /// <returns>コルーチン</returns>
        private IEnumerator ShowConfirmationRoutine(Action onHidden, Action callback)
        {
            string clipName = this.fadeClipName;
            AnimationState state = this.GetComponent<Animation>()[clipName];

            #region FullScreenDialog Close
            // Closes in the same way as ShowResultRoutine before swapping the view back.
            state.normalizedTime = 1.0f;
            state.speed = -1;

            int waitCount = 0;

            waitCount++;
            this.PlayAnimation(dialogAnimation, clipName, () =>
            {
                waitCount--;
            });

            waitCount++;
            this.PlayAnimation(contentAnimation, "SlideDown", () =>
            {
                waitCount--;
            });
            while (waitCount > 0)
            {
                yield return null;
            }
            #endregion

            // 交換画面の処理
            if (onHidden != null)
            {
                // Runs while the dialog is fully hidden, after the close and before the
                // confirmation layout is restored and reopened. Changes the caller makes here are
                // never seen mid-animation.
                onHidden();
            }

            // 初期状態のアルファ設定
            // 確認とはい・いいえを表示、結果と閉じるを非表示
            confirmationTitleLabel.GetComponent<AnimatedAlpha>().alpha = 1.0f;
            // The same layout as OpenRoutine. This undoes whatever ShowResultRoutine set.
            confirmationMessageLabel.GetComponent<AnimatedAlpha>().alpha = 1.0f;
            resultTitleLabel.GetComponent<AnimatedAlpha>().alpha = 0.0f;
            resultMessageLabel.GetComponent<AnimatedAlpha>().alpha = 0.0f;
            confirmationButtonsWidget.GetComponent<AnimatedAlpha>().alpha = 1.0f;
            resultButtonsWidget.GetComponent<AnimatedAlpha>().alpha = 0.0f;

            // 確認とはい・いいえを表示、結果と閉じるを消す
            confirmationTitleLabel.gameObject.SetActive(true);
            resultTitleLabel.gameObject.SetActive(false);

            confirmationMessageLabel.gameObject.SetActive(true);
            resultMessageLabel.gameObject.SetActive(false);

            okButtonWidget.gameObject.SetActive(true);
            cancelButtonWidget.gameObject.SetActive(true);
            closeButtonWidget.gameObject.SetActive(false);


            #region FullScreenDialog Open
            // The state is switched back to forward playback for the fade-in.
            state.normalizedTime = 0f;
            state.speed = 1;

            // Starts the reopen count from zero, following the same scheme as the close phase.
            waitCount = 0;

            waitCount++;
            this.PlayAnimation(dialogAnimation, clipName, () =>
            {
                waitCount--;
            });

            waitCount++;
            //ボタン等のアニメーション
            this.PlayAnimation(contentAnimation, "SlideUp", () =>
            {
                waitCount--;
            });

            while (waitCount > 0)
            {
                yield return null;
            }
            #endregion

            if (callback != null)
            {
                // Runs after the confirmation view has fully reappeared. onHidden always runs
                // earlier in the routine.
                callback();
            }
        }
    }
}
