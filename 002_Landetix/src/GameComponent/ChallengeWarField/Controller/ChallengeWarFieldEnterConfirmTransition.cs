/*
 * Plays the enter-confirm view's "ChallengeWarFieldEnterConfirmViewIn" clip forward to show the
 * view and backward to hide it. Alongside the clip, an iTween moves the back button between two
 * serialized local positions. The callback waits only for the clip, not for the button tween. The
 * clip-waiting pattern matches the detail dialog transition.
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
    public class ChallengeWarFieldEnterConfirmTransition : GameBehaviour
    {
        [SerializeField]
        private Animation enterConfirmViewAnimation;

        [SerializeField]
        private GameObject backButtonGO;

        [SerializeField]
        private Vector3 backButtonHidePos;

        [SerializeField]
        private Vector3 backButtonShowPos;


        public void Initialize() {
        }

        public void PlayAnimation(Animation animationName, string animationClipName, Action callback)
        {
            this.StartCoroutine(PlayAnimationRoutine(animationName, animationClipName, callback));
        }

        /// <summary>
        /// Ends when the clip stops or the Animation component is disabled, then calls the
        /// callback.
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
        
        IEnumerator ShowContentRoutine(System.Action callback) {
            int waitCount = 0;

            waitCount++;
            string clipName = "ChallengeWarFieldEnterConfirmViewIn";

            var enterConfirmViewAnimState = this.enterConfirmViewAnimation [clipName];
            // The clip is rewound and set to play forward before it starts.
            enterConfirmViewAnimState.normalizedTime = 0.0f;
            enterConfirmViewAnimState.speed = 1.0f;

            PlayAnimation(this.enterConfirmViewAnimation, clipName, () => {
                --waitCount;
            });
            // The button tween starts in the same frame as the clip and runs on its own; waitCount
            // does not track it.
            AnimationShowBackButton(true);

            while (waitCount > 0) {
                yield return null;
            }

            if (callback != null) {
                callback();
            }
        }

        /// <summary>
        /// Backボタンのアニメーション
        /// </summary>
        private void AnimationShowBackButton(bool isShow)
        {
            // アニメーション
            var pos = ( isShow ? this.backButtonShowPos : this.backButtonHidePos);
            // Moves in local space toward backButtonShowPos or backButtonHidePos over 0.5 seconds
            // with an easeInOutExpo curve.
            iTween.MoveTo(this.backButtonGO,
                iTween.Hash (
                    "position", pos,
                    "islocal", true,
                    "easeType", "easeInOutExpo",
                    "time", 0.5f)
                );
        }

        public void HideContent(System.Action callback) {
            this.StartCoroutine(HideContentRoutine(callback));
        }

        IEnumerator HideContentRoutine(System.Action callback) {
            int waitCount = 0;

            waitCount++;
            string clipName = "ChallengeWarFieldEnterConfirmViewIn";
            var enterConfirmViewAnimState = this.enterConfirmViewAnimation [clipName];
            // Starting at the end with speed -1 plays the show clip backward to hide the view.
            enterConfirmViewAnimState.normalizedTime = 1.0f;
            enterConfirmViewAnimState.speed = -1.0f;

            PlayAnimation(this.enterConfirmViewAnimation, clipName, () => {
                --waitCount;
            });
            // The button moves back to its hide position while the clip reverses; the callback can
            // fire before this tween finishes.
            AnimationShowBackButton(false);

            while (waitCount > 0) {
                yield return null;
            }

            if (callback != null) {
                callback();
            }
        }
    }
}
