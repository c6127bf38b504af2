/*
 * Shows and hides the final reward view by playing the FinalRewardIn clip on
 * finalRewardViewAnimation, forward to show and in reverse to hide. The object's AnimatedAlpha is
 * switched on before the forward play and off after the reverse play. Callbacks report completion
 * once the clip stops.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Ranking
{
    public class ChallengeWarFieldFinalRewardTransition : GameBehaviour
    {
        [SerializeField]
        Animation finalRewardViewAnimation;
        [SerializeField]
        Animation rewardItemAnimation;

        public void Initialize()
        {

        }

        /// <summary>
        /// Waits while the Animation is enabled and the clip is still playing. A disabled Animation
        /// ends the wait at once.
        /// </summary>
        public void PlayAnimation(Animation animationName, string animationClipName, Action callback)
        {
            StartCoroutine(PlayAnimationRoutine(animationName, animationClipName, callback));
        }

        IEnumerator PlayAnimationRoutine(Animation animationName, string animationClipName, Action callback)
        {
            animationName.Play(animationClipName);
            while (animationName.enabled && animationName.IsPlaying(animationClipName)) {
                yield return null;
            }
            if (callback != null) {
                callback();
            }
        }

        public void Show(Action callback)
        {
            StartCoroutine(ShowRoutine(callback));
        }

        IEnumerator ShowRoutine(Action callback)
        {
            // Alpha is set to 1 before playing, so the view is visible while the clip runs in.
            GetComponent<AnimatedAlpha>().alpha = 1;
            int waitCount = 0;
            ++waitCount;
            string clipName = "FinalRewardIn";
            AnimationState finalRewardViewAnimState = finalRewardViewAnimation[clipName];
            // Rewinding to the start at normal speed makes every show play the full clip forward.
            finalRewardViewAnimState.normalizedTime = 0f;
            finalRewardViewAnimState.speed = 1f;
            PlayAnimation(finalRewardViewAnimation, clipName, () =>
            {
                --waitCount;
            });
            while (waitCount > 0) {
                yield return null;
            }
            if (callback != null) {
                callback();
            }
        }

        public void Hide(Action callback)
        {
            StartCoroutine(HideRoutine(callback));
        }

        IEnumerator HideRoutine(Action callback)
        {
            int waitCount = 0;
            ++waitCount;
            string clipName = "FinalRewardIn";
            AnimationState finalRewardViewAnimState = finalRewardViewAnimation[clipName];
            // Starting at the end with speed -1 plays the same clip backwards. Alpha drops to 0
            // only after that reverse play ends.
            finalRewardViewAnimState.normalizedTime = 1f;
            finalRewardViewAnimState.speed = -1f;
            PlayAnimation(finalRewardViewAnimation, clipName, () =>
            {
                --waitCount;
            });
            while (waitCount > 0) {
                yield return null;
            }
            GetComponent<AnimatedAlpha>().alpha = 0;
            if (callback != null) {
                callback();
            }
        }
    }
}
