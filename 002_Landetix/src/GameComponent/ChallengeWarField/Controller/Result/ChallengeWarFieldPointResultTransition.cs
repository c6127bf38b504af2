/*
 * Plays the point result panel's clips on one Animation component and reports completion through
 * callbacks, which the point result controller uses to order its steps. Each public method starts
 * a coroutine that sets the clip's start position and speed, plays it through PlayAnimation,
 * yields until it finishes and then calls the optional callback. ShowForHighScore plays
 * PointResultOut backward from its end, reversing the clip Hide plays forward.
 * GetDecideDirectionTime exposes the decide clip's length so count-ups can be timed against it.
 */
using System;
using System.Collections;
using UnityEngine;
using TeldaRel.DeAL;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.WarFieldResult;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Result
{
    public class ChallengeWarFieldPointResultTransition : GameBehaviour
    {
        [SerializeField]
        private Animation pointResultAnimation;

        public void Initialize()
        {
        }

        /// <summary>
        /// Starts the clip on the given component and runs callback when it ends; callback may be
        /// null.
        /// </summary>
        public void PlayAnimation(Animation animationName, string animationClipName, Action callback)
        {
            StartCoroutine(PlayAnimationRoutine(animationName, animationClipName, callback));
        }

        private IEnumerator PlayAnimationRoutine(Animation animationName, string animationClipName, Action callback)
        {
            animationName.Play(animationClipName);
            // The wait also ends if the Animation component is disabled, so a disabled component
            // does not leave the caller waiting.
            while (animationName.enabled && animationName.IsPlaying(animationClipName))
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        public void Show(Action callback)
        {
            StartCoroutine(ShowRoutine(callback));
        }

        private IEnumerator ShowRoutine(Action callback)
        {
            // The counter starts at zero and is raised once per clip started, so the same loop
            // could await more than one clip.
            int waitCount = 0;

            // PointResultPanelのアニメーション
            waitCount++;
            var clipName = "PointResultIn";
            AnimationState pointResultAnimState = pointResultAnimation[clipName];
            // Rewinding to the start and forcing forward speed makes the clip play from the
            // beginning each time.
            pointResultAnimState.normalizedTime = 0;
            pointResultAnimState.speed = 1;
            PlayAnimation(pointResultAnimation, clipName, () =>
            {
                waitCount--;
            });

            // 全てのtrueをまてる
            while (waitCount > 0)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        public void ShowForHighScore(Action callback)
        {
            StartCoroutine(ShowForHighScoreRoutine(callback));
        }

        private IEnumerator ShowForHighScoreRoutine(Action callback)
        {
            int waitCount = 0;

            // PointResultPanelのアニメーション
            waitCount++;
            var clipName = "PointResultOut";
            AnimationState pointResultAnimState = pointResultAnimation[clipName];
            // Starting at the end with speed -1 plays the exit clip backward, bringing the panel
            // back in.
            pointResultAnimState.normalizedTime = 1;
            pointResultAnimState.speed = -1;
            PlayAnimation(pointResultAnimation, clipName, () =>
            {
                waitCount--;
            });

            // 全てのtrueをまてる
            while (waitCount > 0)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        public void HideForHighScore(Action callback)
        {
            StartCoroutine(HideForHighScoreRoutine(callback));
        }

        private IEnumerator HideForHighScoreRoutine(Action callback)
        {
            int waitCount = 0;

            // PointResultPanelのアニメーション
            waitCount++;
            // A separate exit clip, used when the panel leaves to make room for the high score
            // presentation.
            var clipName = "PointResultOutForHighScore";
            AnimationState pointResultAnimState = pointResultAnimation[clipName];
            pointResultAnimState.normalizedTime = 0;
            pointResultAnimState.speed = 1;
            PlayAnimation(pointResultAnimation, clipName, () =>
            {
                waitCount--;
            });

            // 全てのtrueをまてる
            while (waitCount > 0)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }


        public void Hide(Action callback)
        {
            StartCoroutine(HideRoutine(callback));
        }

        private IEnumerator HideRoutine(Action callback)
        {
            int waitCount = 0;

            // PointResultPanelのアニメーション
            waitCount++;
            var clipName = "PointResultOut";
            AnimationState pointResultAnimState = pointResultAnimation[clipName];

            // Reset to the start and forward speed, since ShowForHighScore leaves this same clip's
            // state at speed -1.
            pointResultAnimState.normalizedTime = 0;
            pointResultAnimState.speed = 1;
            PlayAnimation(pointResultAnimation, clipName, () =>
            {
                waitCount--;
            });
           
            // 全てのtrueをまてる
            while (waitCount > 0)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        public void DecideDirection(Action callback)
        {
            StartCoroutine(DecideDirectionRoutine(callback));
        }

        private IEnumerator DecideDirectionRoutine(Action callback)
        {
            int waitCount = 0;

            // PointResultPanelのアニメーション
            waitCount++;
            // The controller starts this clip without a callback and times its count-ups from the
            // clip's length.
            var clipName = "ResultDecideDirection";
            AnimationState pointResultAnimState = pointResultAnimation[clipName];

            pointResultAnimState.normalizedTime = 0;
            pointResultAnimState.speed = 1;
            PlayAnimation(pointResultAnimation, clipName, () =>
            {
                waitCount--;
            });

            // 全てのtrueをまてる
            while (waitCount > 0)
            {
                yield return null;
            }
            if (callback != null)
            {
                callback();
            }
        }

        public float GetDecideDirectionTime()
        {
            var clipName = "ResultDecideDirection";
            AnimationState pointResultAnimState = pointResultAnimation[clipName];
            // Clip length in seconds, independent of the state's current speed.
            return pointResultAnimState.clip.length;
        }

        public void CountIn(Action callback)
        {
            StartCoroutine(CountInRoutine(callback));
        }

        private IEnumerator CountInRoutine(Action callback)
        {
            int waitCount = 0;

            // PointResultPanelのアニメーション
            waitCount++;
            var clipName = "ResultScoreCountIn";
            AnimationState pointResultAnimState = pointResultAnimation[clipName];

            // Plays forward from the start, like the other forward clips.
            pointResultAnimState.normalizedTime = 0;
            pointResultAnimState.speed = 1;
            PlayAnimation(pointResultAnimation, clipName, () =>
            {
                waitCount--;
            });

            // 全てのtrueをまてる
            while (waitCount > 0)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }
    }
}
