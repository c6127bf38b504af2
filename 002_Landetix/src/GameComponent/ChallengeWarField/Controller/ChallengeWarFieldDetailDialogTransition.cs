/*
 * Plays the detail dialog's "ChallengeWarFieldDetailViewIn" clip forward to show it and backward
 * to hide it. Each public method starts a coroutine and calls its callback once the clip stops, so
 * callers can wait on a counter.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.ChallengeWarField.Controller;
using Landetix.GameComponent.ChallengeWarField.Model;

namespace Landetix.GameComponent.ChallengeWarField.Controller
{
    public class ChallengeWarFieldDetailDialogTransition : GameBehaviour
    {
        [SerializeField]
        private Animation detailViewAnimation;

        public void PlayAnimation(Animation animationName, string animationClipName, Action callback)
        {
            this.StartCoroutine(PlayAnimationRoutine(animationName, animationClipName, callback));
        }

        /// <summary>
        /// Polls once a frame until the clip stops playing or the Animation component is disabled;
        /// either one ends the wait, so a disabled component still lets the callback run.
        /// </summary>
        IEnumerator PlayAnimationRoutine(Animation animationName, string animationClipName, Action callback) 
        {
            animationName.Play(animationClipName);

            while (animationName.enabled && (animationName.IsPlaying(animationClipName))) 
            {
                yield return null;
            }
            
            if (callback != null) {
                callback();
            }
        }

        public void ShowContent(System.Action callback) {
            this.StartCoroutine(this.ShowContentRoutine(callback));
        }
        
        /// <summary>
        /// waitCount rises to 1 and the PlayAnimation callback drops it to 0, which releases the
        /// loop below.
        /// </summary>
        IEnumerator ShowContentRoutine(System.Action callback) {
            int waitCount = 0;

            waitCount++;
            string clipName = "ChallengeWarFieldDetailViewIn";

            var detailViewAnimState = this.detailViewAnimation [clipName];
            // The clip is rewound to its start and set to play forward, whatever state an earlier
            // hide left it in.
            detailViewAnimState.normalizedTime = 0.0f;
            detailViewAnimState.speed = 1.0f;

            PlayAnimation(this.detailViewAnimation, clipName, () => {
                --waitCount;
            });

            while (waitCount > 0) {
                yield return null;
            }

            if (callback != null) {
                callback();
            }

        }

        public void HideContent(System.Action callback) {
            this.StartCoroutine(HideContentRoutine(callback));
        }

        /// <summary>
        /// Hiding plays the same clip as showing, so the out motion mirrors the in motion.
        /// </summary>
        IEnumerator HideContentRoutine(System.Action callback) {
            int waitCount = 0;

            waitCount++;
            string clipName = "ChallengeWarFieldDetailViewIn";
            var detailViewAnimState = this.detailViewAnimation [clipName];
            // Starting at the end with speed -1 plays the clip backward, from normalizedTime 1
            // down to 0.
            detailViewAnimState.normalizedTime = 1.0f;
            detailViewAnimState.speed = -1.0f;

            PlayAnimation(this.detailViewAnimation, clipName, () => {
                --waitCount;
            });

            while (waitCount > 0) {
                yield return null;
            }

            if (callback != null) {
                callback();
            }
        }
    }
}
