/*
 * Plays the count display's in and out transitions and a per-digit roll animation on serialized
 * Animation components. It uses the same pattern as the login bonus transitions: PlayAnimation
 * runs one clip in a coroutine and calls back when it stops. Each sequence counts pending clips
 * and calls its own callback only when the count returns to zero. JinCountIn and JinCountOut start
 * their three clips in the same frame. JinCountUp animates only the digits whose Before and After
 * child sprites differ.
 */
namespace Landetix.Tests.UIExample
{
    using UnityEngine;
    using System;
    using System.Collections;

    public class NPCJinCountUITransition : GameBehaviour
    {
        /// <summary>
        /// Container, vignette and count-set animations, played together on entry and exit. All
        /// three must be assigned, or Play throws.
        /// </summary>
        [SerializeField]
        private Animation highScoreContainer;
        [SerializeField]
        private Animation vignettingContainer;

        [SerializeField]
        private Animation countSet;

        /// <summary>
        /// Digit objects. JinCountUp requires each one to have children named Before and After with
        /// UISprite components, plus its own Animation with a CountNumber clip.
        /// </summary>
        [SerializeField]
        private GameObject firstDigit;
        [SerializeField]
        private GameObject secondDigit;
        [SerializeField]
        private GameObject thirdDigit;
        [SerializeField]
        private GameObject fourthDigit;
        [SerializeField]
        private GameObject fifthDigit;
        
        protected void Start() { }

        /// <summary>
        /// Returns immediately. The callback runs in the same call if the clip is not playing after
        /// Play; otherwise it runs on a later frame.
        /// </summary>
        public void PlayAnimation(Animation animationName, string animationClipName, Action callback)
        {
            StartCoroutine(PlayAnimationRoutine(animationName, animationClipName, callback));
        }

        private IEnumerator PlayAnimationRoutine(Animation animationName, string animationClipName, Action callback)
        {
            // Polling ends when the clip stops or the component is disabled, so a disabled element
            // still completes the wait.
            animationName.Play(animationClipName);
            while (animationName.enabled && animationName.IsPlaying(animationClipName)) yield return null;

            if (callback != null)
            {                
                callback();
            }
            yield break;
        }

        public void JinCountIn(Action callback)
        {
            StartCoroutine(JinCountInRoutine(callback));
        }

        private IEnumerator JinCountInRoutine(Action callback)
        {
            int waitCount = 0;

            // All three clips start in the same frame. Counting up before each call keeps the
            // total correct even if a callback fires synchronously.
            waitCount++;
            this.PlayAnimation(this.highScoreContainer, "HighScoreIn", () => { waitCount--; });

            waitCount++;
            this.PlayAnimation(this.vignettingContainer, "VignettingIn", () => { waitCount--; });

            waitCount++;
            this.PlayAnimation(this.countSet, "JinCountIn", () => { waitCount--; });

            while (waitCount > 0) yield return null;

            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        public void JinCountOut(Action callback)
        {
            StartCoroutine(JinCountOutRoutine(callback));
        }

        private IEnumerator JinCountOutRoutine(Action callback)
        {
            int waitCount = 0;

            // Mirrors the in sequence using the Out clips, and calls back only after all three
            // have stopped.
            waitCount++;
            this.PlayAnimation(this.highScoreContainer, "HighScoreOut", () => { waitCount--; });

            waitCount++;
            this.PlayAnimation(this.vignettingContainer, "VignettingOut", () => { waitCount--; });

            waitCount++;
            this.PlayAnimation(this.countSet, "JinCountOut", () => { waitCount--; });

            while (waitCount > 0) yield return null;

            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        public void JinCountUp(Action callback)
        {
            StartCoroutine(JinCountUpRoutine(callback));
        }

        private IEnumerator JinCountUpRoutine(Action callback)
        {
            // A count of zero is valid. If no digit needs to change, the loop exits without
            // yielding and the callback runs before JinCountUp returns.
            int waitCount = 0;

            // A digit animates only if it is active in the hierarchy and its Before and After
            // sprite names differ. For example, if just two active digits differ, waitCount
            // reaches 2 and the routine waits for both CountNumber clips.
            if (this.firstDigit.activeInHierarchy && this.firstDigit.transform.FindChild("Before").GetComponent<UISprite>().spriteName != this.firstDigit.transform.FindChild("After").GetComponent<UISprite>().spriteName)
            {
                waitCount++;
                this.PlayAnimation(this.firstDigit.GetComponent<Animation>(), "CountNumber", () => { waitCount--; });
            }

            // Each digit is tested on its own, so any subset can animate in parallel. Inactive
            // digits are skipped even when their sprite names differ.
            if (this.secondDigit.activeInHierarchy && this.secondDigit.transform.FindChild("Before").GetComponent<UISprite>().spriteName != this.secondDigit.transform.FindChild("After").GetComponent<UISprite>().spriteName)
            {
                waitCount++;
                this.PlayAnimation(this.secondDigit.GetComponent<Animation>(), "CountNumber", () => { waitCount--; });
            }

            if (this.thirdDigit.activeInHierarchy && this.thirdDigit.transform.FindChild("Before").GetComponent<UISprite>().spriteName != this.thirdDigit.transform.FindChild("After").GetComponent<UISprite>().spriteName)
            {
                waitCount++;
                this.PlayAnimation(this.thirdDigit.GetComponent<Animation>(), "CountNumber", () => { waitCount--; });
            }

            if (this.fourthDigit.activeInHierarchy && this.fourthDigit.transform.FindChild("Before").GetComponent<UISprite>().spriteName != this.fourthDigit.transform.FindChild("After").GetComponent<UISprite>().spriteName)
            {
                waitCount++;
                this.PlayAnimation(this.fourthDigit.GetComponent<Animation>(), "CountNumber", () => { waitCount--; });
            }

            if (this.fifthDigit.activeInHierarchy && this.fifthDigit.transform.FindChild("Before").GetComponent<UISprite>().spriteName != this.fifthDigit.transform.FindChild("After").GetComponent<UISprite>().spriteName)
            {
                waitCount++;
                this.PlayAnimation(this.fifthDigit.GetComponent<Animation>(), "CountNumber", () => { waitCount--; });
            }

            while (waitCount > 0) yield return null;

            // Runs once, after every digit clip started above has stopped.
            if (callback != null)
            {
                callback();
            }
            yield break;
        }
    }
}
