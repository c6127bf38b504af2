/*
 * Plays login bonus popup transitions by running named clips on serialized Animation components
 * through coroutines. PlayAnimation starts one clip and calls back once it stops. Each sequence
 * raises a local counter before every clip it starts and lowers it in that clip's callback, then
 * waits for zero before calling its own callback. There are two layouts, a three-item set and a
 * single normal set, each with an in and an out sequence. The in sequences run the close-button
 * routine as one parallel step, and that routine adds its own 0.1 second delay.
 */
namespace Landetix.Tests.UIExample
{
    using UnityEngine;
    using System.Collections;
    using System;

    public class LoginBonusNewUITransition : GameBehaviour
    {
        /// <summary>
        /// Animations for the three-item layout. Each must be assigned, because a missing reference
        /// throws as soon as Play is called on it.
        /// </summary>
        [SerializeField]
        private Animation highRangePopContainer;
        [SerializeField]
        private Animation itemUnit1;
        [SerializeField]
        private Animation itemUnit2;
        [SerializeField]
        private Animation itemUnit3;
        [SerializeField]
        private Animation itemBGLight1;
        [SerializeField]
        private Animation itemBGLight2;
        [SerializeField]
        private Animation itemBGLight3;
        [SerializeField]
        private Animation navicharaHina;
        [SerializeField]
        private Animation btnClose;
        /// <summary>
        /// Animations for the single-item normal layout, used only by the PopupNormal routines and
        /// NormalBtnCloseIn.
        /// </summary>
        [SerializeField]
        private Animation normalUISet;
        [SerializeField]
        private Animation itemUnitNormal;
        [SerializeField]
        private Animation itemBGLightNormal;
        [SerializeField]
        private Animation navicharaNormal;
        [SerializeField]
        private Animation normalbtnClose;

        protected void Start() { }


        /// <summary>
        /// Returns at once. The callback may fire inside this call if the clip is not playing after
        /// Play; otherwise it fires on a later frame.
        /// </summary>
        public void PlayAnimation(Animation animationName, string animationClipName, Action callback)
        {
            StartCoroutine(PlayAnimationRoutine(animationName, animationClipName, callback));
        }

        private IEnumerator PlayAnimationRoutine(Animation animationName, string animationClipName, Action callback)
        {
            // The check runs before the first yield, so a clip that never starts completes at
            // once. Polling stops when the clip ends or the component is disabled, so disabling it
            // still releases the waiter.
            animationName.Play(animationClipName);
            while (animationName.enabled && animationName.IsPlaying(animationClipName)) yield return null;

            if (callback != null)
            {                
                callback();
            }
            yield break;
        }

        public void PopupIn(Action callback)
        {
            StartCoroutine(PopupInRoutine(callback));
        }

        private IEnumerator PopupInRoutine(Action callback)
        {
            int waitCount = 0;
            // The counter goes up before each call because the callback can run synchronously
            // inside PlayAnimation. Raising it afterward could let the count hit zero early.
            waitCount++;
            this.PlayAnimation(this.highRangePopContainer, "PopupIn", () => { waitCount--; });
            while (waitCount > 0) yield return null;
            // Short pause after the container clip finishes, before the items start.
            yield return new WaitForSeconds(0.1f);

            // Eight steps start in the same frame: three units, three lights, the character and
            // the close button. The wait below ends only after all eight callbacks have run.
            waitCount++;
            this.PlayAnimation(this.itemUnit1, "ItemUnitIn", () => { waitCount--; });
            waitCount++;
            this.PlayAnimation(this.itemUnit2, "ItemUnitIn", () => { waitCount--; });
            waitCount++;
            this.PlayAnimation(this.itemUnit3, "ItemUnitIn", () => { waitCount--; });

            waitCount++;
            this.PlayAnimation(this.itemBGLight1, "ItemBGLight", () => { waitCount--; });
            waitCount++;
            this.PlayAnimation(this.itemBGLight2, "ItemBGLight", () => { waitCount--; });
            waitCount++;
            this.PlayAnimation(this.itemBGLight3, "ItemBGLight", () => { waitCount--; });

            waitCount++;
            this.PlayAnimation(this.navicharaHina, "NaviCharaIn", () => { waitCount--; });

            waitCount++;
            // BtnCloseIn waits 0.1 seconds before playing, so the button lags the other clips.
            // This step's counter also covers that delay.
            this.BtnCloseIn(() => { waitCount--; });

            while (waitCount > 0) yield return null;

            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        public void BtnCloseIn(Action callback)
        {
            StartCoroutine(BtnCloseInRoutine(callback));
        }

        private IEnumerator BtnCloseInRoutine(Action callback)
        {
            int waitCount = 0;
            // The delay comes first, so the button clip starts 0.1 seconds after the call.
            yield return new WaitForSeconds(0.1f);

            waitCount++;
            this.PlayAnimation(this.btnClose, "BtnCloseIn", () => { waitCount--; });

            while (waitCount > 0) yield return null;

            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        public void PopupOut(Action callback)
        {
            StartCoroutine(PopupOutRoutine(callback));
        }

        private IEnumerator PopupOutRoutine(Action callback)
        {
            int waitCount = 0;
            waitCount++;
            // Only the close button plays an out clip here; the container, items and character are
            // left as they are.
            this.PlayAnimation(this.btnClose, "BtnCloseOut", () => { waitCount--; });

            while (waitCount > 0) yield return null;

            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        public void PopupNormalIn(Action callback)
        {
            StartCoroutine(PopupNormalInRoutine(callback));
        }

        private IEnumerator PopupNormalInRoutine(Action callback)
        {
            int waitCount = 0;
            waitCount++;
            // Same shape as PopupInRoutine with one item: the container plays first, then a 0.1
            // second pause, then four parallel steps.
            this.PlayAnimation(this.normalUISet, "PopupNormalIn", () => { waitCount--; });
            while (waitCount > 0) yield return null;
            yield return new WaitForSeconds(0.1f);

            waitCount++;
            this.PlayAnimation(this.itemUnitNormal, "ItemUnitIn", () => { waitCount--; });

            waitCount++;
            this.PlayAnimation(this.itemBGLightNormal, "ItemBGLight", () => { waitCount--; });

            waitCount++;
            this.PlayAnimation(this.navicharaNormal, "NaviCharaIn", () => { waitCount--; });

            waitCount++;
            this.NormalBtnCloseIn(() => { waitCount--; });

            while (waitCount > 0) yield return null;

            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        public void PopupNormalOut(Action callback)
        {
            StartCoroutine(PopupNormalOutRoutine(callback));
        }

        private IEnumerator PopupNormalOutRoutine(Action callback)
        {
            int waitCount = 0;
            waitCount++;
            // The container and the close button animate out together, and the callback waits for
            // both.
            this.PlayAnimation(this.normalUISet, "PopupNormalOut", () => { waitCount--; });

            waitCount++;
            this.PlayAnimation(this.normalbtnClose, "BtnCloseOut", () => { waitCount--; });

            while (waitCount > 0) yield return null;

            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        public void NormalBtnCloseIn(Action callback)
        {
            StartCoroutine(NormalBtnCloseInRoutine(callback));
        }

        private IEnumerator NormalBtnCloseInRoutine(Action callback)
        {
            int waitCount = 0;
            // Same as BtnCloseInRoutine but drives normalbtnClose.
            yield return new WaitForSeconds(0.1f);

            waitCount++;
            this.PlayAnimation(this.normalbtnClose, "BtnCloseIn", () => { waitCount--; });

            while (waitCount > 0) yield return null;


            if (callback != null)
            {
                callback();
            }
            yield break;
        }
    }
}
