/*
 * Plays a dialog's open and close transitions by running a fade clip on one Animation and a slide
 * clip on another at the same time, then calling the caller's callback once both have finished.
 * Initialize hides the object through its AnimatedAlpha before the first transition. Open plays
 * the fade forward from its start with SlideUp, and Close plays the same fade backward from its
 * end with SlideDown, so one clip serves both directions.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.CharacterBanishment.AutoBanishment
{

    public class AutoBanishmentConfigDialogTransition : GameBehaviour
    {

        [SerializeField]
        private Animation dialogAnimation;

        [SerializeField]
        private Animation contentAnimation;

        /// <summary>
        /// Name of the clip played on dialogAnimation in both directions; Open and Close look up
        /// its AnimationState by this name, so the clip must exist on that component.
        /// </summary>
        private string fadeClipName = "FullScreenDialogFade";


        public AutoBanishmentConfigDialogTransition()
        {
        }

        /// <summary>Initialize this dialog transition.</summary>
        public void Initialize()
        {
            this.GetComponent<AnimatedAlpha>().alpha = 0; // Hide for transition.
        }

        /// <summary>Play animations.</summary>
        private void PlayAnimation(Animation animationName, string animationClipName, Action callback)
        {
            StartCoroutine(this.PlayAnimationRoutine(animationName, animationClipName, callback));
        }

        private IEnumerator PlayAnimationRoutine(Animation animationName, string animationClipName, Action callback)
        {
            animationName.Play(animationClipName);

            // Polls once per frame, and a disabled Animation component also ends the wait, so the
            // callback still runs if the component is turned off mid-clip.
            while (animationName.enabled && animationName.IsPlaying(animationClipName)) // Wait for all played
            {
                yield return null;
            }

            if (callback != null) callback();
        }

        /// <summary>Open this dialog with transition.</summary>
        /// <param name="callback">Callback method when opening is finished.</param>
        public void Open(Action callback)
        {
            StartCoroutine(this.OpenRoutine(callback));
        }

        private IEnumerator OpenRoutine(Action callback)
        {
            string clipName = this.fadeClipName;
            // The fade state is read from dialogAnimation, the component the clip is played on,
            // so the preset time and speed take effect.
            AnimationState state = this.dialogAnimation[clipName];
            state.time = 0;
            state.speed = 1;

            // One count per animation; each PlayAnimation callback lowers it, so the callback
            // below runs only after both the fade and the slide have ended.
            int waitCount = 2;

            this.PlayAnimation(this.dialogAnimation, clipName, () => waitCount--);
            this.PlayAnimation(this.contentAnimation, "SlideUp", () => waitCount--);

            while (waitCount > 0)
            {
                yield return null;
            }

            if (callback != null) callback();
        }

        /// <summary>Close this dialog with transition.</summary>
        /// <param name="callback">Callback method when closing is finished.</param>
        public void Close(Action callback)
        {
            StartCoroutine(this.CloseRoutine(callback));
        }

        private IEnumerator CloseRoutine(Action callback)
        {
            string clipName = this.fadeClipName;
            AnimationState state = this.dialogAnimation[clipName];
            // Starting at the end with speed -1 plays the fade backward, reversing the open
            // transition.
            state.normalizedTime = 1;
            state.speed = -1;

            int waitCount = 2;

            this.PlayAnimation(this.dialogAnimation, clipName, () => waitCount--);
            this.PlayAnimation(this.contentAnimation, "SlideDown", () => waitCount--);

            while (waitCount > 0)
            {
                yield return null;
            }

            if (callback != null) callback();
        }
    }
}
