/*
 * Plays the result of a trait inheritance: the animation, then a detail view of the character with
 * the newly filled slot and the trait it replaced. SetSceneParams must supply the character, the
 * result and a gate before opening, and GetInitializer must hook the take-complete callback first.
 * Opening waits for the owner's gates, plays the opening take, waits for the animation's signal to
 * fill the detail view, then waits for the take to end. Closing the detail view raises Finished,
 * and a closing take plays only when returning to the base-select scene.
 */
using System;
using System.Collections;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.GameComponent.CharacterDetail;
using Landetix.GameComponent.CharacterReinforce.InnerScene;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Tutorial;
using Landetix.Model.Character;
using Landetix.Model.Character.Trait;
using Landetix.Model.Character.TraitInheritance;
using TeldaRel.Scene;
using MateAnimatorExt;
using UnityEngine;

namespace Landetix.GameComponent.CharacterTraitInheritance.InnerScene
{
    public class CharacterTraitInheritanceEffectScene : InnerSceneBase, IBackKeyAcceptable
    {
        public event Action Finished = delegate
        {
        };

        private enum TransitionAnimationTake
        {
            OpeningForTraitBookSelectScene,
            ClosingForBaseSelectScene,
        }

        [SerializeField] private AnimatorData transitionAnimation;
        [SerializeField] private CharacterDetailController characterDetailController;

        /// <summary>
        /// Panel depth that GetInitializer applies to the detail controller.
        /// </summary>
        [SerializeField] private int effectDepth=10;
        
        private UserCharacterModel userCharacter;
        private TraitInheritanceResult traitInheritanceResult;

        /// <summary>
        /// Set by OnAbleToOpenCharacterDetail; GetOpener holds off filling the detail view until it
        /// is true.
        /// </summary>
        private bool isAbleToOpenCharacterDetail;
        private bool isAbleToTransitToBaseSelectScene;
        private bool transitionAnimationFinished;
        /// <summary>
        /// Comes from SetSceneParams; GetOpener waits until both this and
        /// isAbleToTransitFromTraitBookSelectScene return true.
        /// </summary>
        private Func<bool> isQualifiedToGoEffectScene;

        public Func<bool> isAbleToTransitFromTraitBookSelectScene;

        #region IInnerScene methods

        /// <summary>
        /// Hooks the take-complete callback, sets the detail panel depth and turns DestroyOnClose
        /// off, so closing the detail view does not destroy it. It also routes the detail view's
        /// Closing event to Finished.
        /// </summary>
        public IEnumerator GetInitializer()
        {
            transitionAnimation.takeCompleteCallback += OnTransitionAnimationFinished;
            characterDetailController.SetPanelDepth(effectDepth);
            characterDetailController.DestroyOnClose = false;
            characterDetailController.Closing += ClosingCharacterDetail;
            yield break;
        }

        /// <summary>
        /// The slot and the old trait are resolved from SetSceneParams data before any waiting.
        /// When BeforeTraitID is empty, for example when the slot was empty, oldTrait stays null.
        /// </summary>
        public override IEnumerator GetOpener(IInnerScene formerScene)
        {
            IInheritedTraitSlot slot = userCharacter.GetInheritedTraitSlotByID(traitInheritanceResult.InheritedTraitSlotID);
            ITrait oldTrait = null;
            if (traitInheritanceResult.BeforeTraitID.HasValue)
            {
                oldTrait = TraitModelBuilder.BuildTraitByTraitID(traitInheritanceResult.BeforeTraitID.Value);
            }

            while (isQualifiedToGoEffectScene() == false ||
                isAbleToTransitFromTraitBookSelectScene() == false)
            {
                yield return null;
            }

            // Both flags are cleared just before the take starts, so only signals from this take
            // end the two waits below.
            isAbleToOpenCharacterDetail = false;
            transitionAnimationFinished = false;

            transitionAnimation.Stop();
            transitionAnimation.PlayAtTime(TransitionAnimationTake.OpeningForTraitBookSelectScene.ToString(), 0f);
            
            while (isAbleToOpenCharacterDetail == false)
            {
                yield return null;
            }

            // Fills the detail view only after the animation's signal, once it has reached the
            // point where the view should appear.
            characterDetailController.InitializeInheritanceEffect(userCharacter, slot,oldTrait);

            while (transitionAnimationFinished == false)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Only a return to the base-select scene plays the closing take and waits for it to
        /// finish; any other destination closes at once.
        /// </summary>
        public override IEnumerator GetCloser(IInnerScene nextScene)
        {
            if (nextScene is CharacterTraitInheritanceBaseSelectScene)
            {
                isAbleToTransitToBaseSelectScene = false;

                transitionAnimationFinished = false;

                transitionAnimation.Stop();
                transitionAnimation.PlayAtTime(TransitionAnimationTake.ClosingForBaseSelectScene.ToString(), 0f);

                while (transitionAnimationFinished == false)
                {
                    yield return null;
                }
            }
        }

        public override void EnteringScene()
        {
            ShowInnerSceneRoot();
            SetPanelsEnabled(true);

            // Registers this scene as the current back-key handler while it is shown.
            HistoryManager.PushBackableElem(this);
        }

        public override void EnteredScene()
        {
            base.EnteredScene();
        }

        public override void ExittingScene()
        {
        }

        public override void ExittedScene()
        {
            // Pops only when this scene is on top of the backable stack, and a
            // NullReferenceException while hiding is ignored.
            if (1 <= HistoryManager.BackableElemStack.Count && HistoryManager.PeekBackableElem() == this)
            {
                HistoryManager.PopBackableElem();
            }

            try
            {
                HideInnerSceneRoot();
                SetPanelsEnabled(false);
            }
            catch (NullReferenceException)
            {
                //ignore
            }
        }

        #endregion

        /// <summary>
        /// 特性継承演出のオープニングアニメーションから呼ばれる
        /// </summary>
        public void OnStartCharacterDetailEffect()
        {
            characterDetailController.OnOpenInheritanceEffect();
        }

        /// <summary>
        /// Must be called before GetOpener, which reads all three values at its start.
        /// </summary>
        public void SetSceneParams(UserCharacterModel userCharacter, TraitInheritanceResult traitInheritanceResult,
            Func<bool> isQualifiedToGoEffectScene)
        {
            this.userCharacter = userCharacter;
            this.traitInheritanceResult = traitInheritanceResult;
            this.isQualifiedToGoEffectScene = isQualifiedToGoEffectScene;
        }

        #region IBackKeyAcceptable メンバ

        /// <summary>
        /// The back key only pushes this scene onto the backable stack again; it raises no event
        /// and starts no transition.
        /// </summary>
        public void Back()
        {
            HistoryManager.PushBackableElem(this);
        }

        #endregion

        public bool IsAbleToTransitToBaseSelectScene()
        {
            return isAbleToTransitToBaseSelectScene;
        }

        /// <summary>
        /// Sets the flag that IsAbleToTransitToBaseSelectScene reports; GetCloser clears it when
        /// returning there.
        /// </summary>
        public void OnAbleToTransitToBaseSelectScene()
        {
            isAbleToTransitToBaseSelectScene = true;
        }

        /// <summary>
        /// Releases the second wait in GetOpener so the detail view can be filled.
        /// </summary>
        public void OnAbleToOpenCharacterDetail()
        {
            isAbleToOpenCharacterDetail = true;
        }

        #region proviates

        /// <summary>
        /// Closing the detail view ends this step by raising Finished.
        /// </summary>
        private void ClosingCharacterDetail()
        {
            Finished();
        }

        private void OnTransitionAnimationFinished(AnimatorData anim, AMTakeData take)
        {
            transitionAnimationFinished = true;
        }
        #endregion
    }
}
