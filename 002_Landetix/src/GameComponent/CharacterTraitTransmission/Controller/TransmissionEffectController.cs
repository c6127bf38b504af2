/*
 * Plays the trait transmission effect: a halo made once in GetInitializer and a main animator take
 * started from frame 0. The GetAnimator coroutine sets the trait book name, restarts the take and
 * waits frame by frame until OnAnimationFinished sets the finished flag, then raises
 * AnimationFinished. OnBackgroundShown starts the halo and OnTraitBookAppeared plays a level-up
 * sound. The back key takes the same path as the confirm button, and FinalizeAnimation ends the
 * halo and resets properties.
 */
using System.Collections;
using TeldaRel;
using TeldaRel.Scene;
using Landetix.GameComponent.CharacterReinforce;
using Landetix.GameComponent.Common.Sound;
using UnityEngine;
using System;

namespace Landetix.GameComponent.CharacterTraitTransmission.Controller
{
    public class TransmissionEffectController : GameBehaviour, IBackKeyAcceptable
    {
        /// <summary>
        /// The member name, via ToString, is the take name passed to the animator.
        /// </summary>
        private enum MainAnimationTake
        {
            Start
        }

        [SerializeField]
        private MateAnimatorExt.AnimatorData mainAnimatorData;

        [SerializeField]
        private GameObject haloPrefab;

        [SerializeField]
        private GameObject haloParentGameObject;

        [SerializeField]
        private int haloDepth;

        [SerializeField]
        private UILabel traitBookNameLabel;

        [SerializeField]
        private PropertyResetter propertyResetter;

        private HaloController haloController;

        private bool finished;

        public event Action ConfirmButtonTapped = () => { };

        public event Action AnimationFinished = () => { };

        /// <summary>
        /// Must run before OnBackgroundShown or FinalizeAnimation, which use haloController.
        /// </summary>
        public IEnumerator GetInitializer()
        {
            var haloGO = NGUITools.AddChild(haloParentGameObject, haloPrefab);
            haloController = haloGO.GetComponent<HaloController>();
            haloController.Initialize(haloDepth);
            yield break;
        }

        public IEnumerator GetAnimator(uint traitBookID, string traitBookName)
        {
            // Reset first, so a second run waits again instead of ending at once.
            finished = false;

            traitBookNameLabel.text = traitBookName;

            // Stopping before playing at frame 0 makes each run start from the beginning.
            mainAnimatorData.Stop();
            mainAnimatorData.PlayAtFrame(MainAnimationTake.Start.ToString(), 0f, false);

            while (!finished)
            {
                yield return null;
            }

            AnimationFinished();
        }

        public void FinalizeAnimation()
        {
            haloController.EndAnimation();
            propertyResetter.Reset();
        }

        public void OnBackgroundShown()
        {
            haloController.Show();
            haloController.StartAnimation();
        }

        public void OnAnimationFinished()
        {
            finished = true;
        }

        public void OnConfirmButtonTapped()
        {
            ConfirmButtonTapped();
        }

        /// <summary>
        /// The back key acts like tapping the confirm button.
        /// </summary>
        public void Back()
        {
            OnConfirmButtonTapped();
        }

        public void OnTraitBookAppeared()
        {
            Singleton<DeALAudio>.Instance.Play("CommonEffortSE", "Levelup", null);
        }
    }
}
