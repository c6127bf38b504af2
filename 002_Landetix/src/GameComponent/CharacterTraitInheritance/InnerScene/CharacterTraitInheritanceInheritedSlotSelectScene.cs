/*
 * Lets the player pick which of a character's inherited trait slots to fill, as one inner scene of
 * the trait inheritance flow. GetInitializer must run first: it spawns slotsNum slot controllers
 * under the grid. SetSceneParams then builds candidate view models from the character's
 * InheritedTraitSlots, binds them to those controllers and tracks the selection. GetOpener and
 * GetCloser play an animation take chosen by the neighbouring scene, and for incoming transitions
 * they first poll a Func until that scene allows the handover. Tapping select writes the chosen
 * SlotID into the shared TraitInheritanceFacade before raising SelectButtonTapped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Scene;
using MateAnimatorExt;
using Landetix.GameComponent.CharacterReinforce.InnerScene;
using Landetix.GameComponent.CharacterTraitInheritance.Controller;
using Landetix.Model.Character.TraitInheritance;
using UnityEngine;

namespace Landetix.GameComponent.CharacterTraitInheritance.InnerScene
{
    public partial class CharacterTraitInheritanceInheritedSlotSelectScene : InnerSceneBase, IBackKeyAcceptable
    {
        /// <summary>
        /// Member names are passed through ToString() as take names to PlayAtTime, so each name
        /// must match a take in transitionAnimation.
        /// </summary>
        private enum TransitionAnimationTake
        {
            OpeningForBaseSelectScene,
            OpeningForTraitBookSelectScene,
            ClosingForBaseSelectScene,
            ClosingForTraitBookSelectScene,
        }

        [SerializeField]
        private AnimatorData transitionAnimation;
        [SerializeField]
        private UIButton selectButton;
        [SerializeField]
        private GameObject inheritedTraitSlotCandidatePrefab;
        [SerializeField]
        private UIGrid slotsGrid;

        /// <summary>
        /// Number of slot controllers spawned in GetInitializer; SetUserCharacter binds at most
        /// this many candidates.
        /// </summary>
        [SerializeField]
        private int slotsNum = 3;
        /// <summary>
        /// Seconds added per slot to stagger the slots' appearance in GetOpener.
        /// </summary>
        [SerializeField]
        private float listBeingDisplayedAnimationDelay = 0.05f;

        /// <summary>
        /// Created anew by each SetSceneParams call; UpdateSelectButton and OnSelectButtonTapped
        /// read it, so it must exist before the scene is entered.
        /// </summary>
        private InheritedSlotCandidatesViewModel traitCandidatesViewModel;

        private IList<InheritedTraitSlotCandidateController> inheritedTraitSlotCandidateControllers;

        private TraitInheritanceFacade traitInheritanceFacade;

        //  演出フラグ
        private bool transitionAnimationFinished;
        /// <summary>
        /// Each flag is cleared when GetCloser starts the matching closing take and set again only
        /// by its OnAbleTo... method; the IsAbleTo... methods expose it.
        /// </summary>
        private bool isAbleToTransitToBaseSelectScene;
        private bool isAbleToTransitToTraitBookSelectScene;

        public Landetix.Model.Character.IUserCharacter UserCharacter
        {
            get;
            private set;
        }

        /// <summary>
        /// Events start with empty handlers, so raising them needs no null check.
        /// </summary>
        public event Action BackButtonTapped = () => { return; };
        public event Action SelectButtonTapped = () => { return; };
        public event Action<Landetix.Model.Character.IUserCharacter> ShowingCharacterDetail = a => { return; };

        /// <summary>
        /// Polled once per frame by GetOpener before the opening take plays; it must be assigned
        /// before a transition from that scene, or invoking it throws.
        /// </summary>
        public Func<bool> isAbleToTransitFromBaseSelectScene;
        public Func<bool> isAbleToTransitFromTraitBookSelectScene;

        public IEnumerator GetInitializer(TraitInheritanceFacade traitInheritanceFacade)
        {
            this.traitInheritanceFacade = traitInheritanceFacade;

            transitionAnimation.takeCompleteCallback += OnTransitionAnimationFinished;

            inheritedTraitSlotCandidateControllers = new List<InheritedTraitSlotCandidateController>();
            for (int i = 0; i < slotsNum; i++)
            {
                // NGUITools.AddChild instantiates the prefab as a child of the grid, so slotsGrid
                // lays the slots out.
                var slotGO = NGUITools.AddChild(slotsGrid.gameObject, inheritedTraitSlotCandidatePrefab);
                var controller = slotGO.GetComponent<InheritedTraitSlotCandidateController>();
                
                var initializer = controller.GetInitializer();
                // Drains the controller's initializer within this call instead of across frames,
                // so each slot is fully set up before it is listed.
                while (initializer.MoveNext()) {
                }

                inheritedTraitSlotCandidateControllers.Add(controller);
            }

            // Asks the grid to lay out the newly added children.
            slotsGrid.repositionNow = true;
            // Nothing here waits across frames, so the iterator finishes in its first step.
            yield break;
        }

        public override IEnumerator GetOpener(IInnerScene formerScene)
        {
            bool waitTransitionAnimationToEnd = false;
            // Only these two predecessors get an opening take; from any other scene the list
            // animation starts at once and nothing is awaited.
            if (formerScene is CharacterTraitInheritanceBaseSelectScene) {
                //  CharacterTraitInheritanceBaseSelectSceneからの遷移の場合
                while(!isAbleToTransitFromBaseSelectScene())
                {
                    // Waits one frame at a time until the base select scene reports that it may
                    // hand over.
                    yield return null;
                }

                waitTransitionAnimationToEnd = true;
                // Any take still running is halted before the opening take starts from time 0.
                transitionAnimation.Stop();
                transitionAnimation.PlayAtTime(TransitionAnimationTake.OpeningForBaseSelectScene.ToString(), 0f, false);
            }
            else if (formerScene is CharacterTraitInheritanceTraitBookSelectScene) {
                //  CharacterTraitInheritanceTraitBookSelectSceneからの遷移の場合
                while(!isAbleToTransitFromTraitBookSelectScene())
                {
                    yield return null;
                }

                waitTransitionAnimationToEnd = true;
                transitionAnimation.Stop();
                transitionAnimation.PlayAtTime(TransitionAnimationTake.OpeningForTraitBookSelectScene.ToString(), 0f, false);
            }

            //  リストが表示されていく演出の開始
            float delay = 0f;
            // Example: with the default 0.05 and three slots, the delays are 0, 0.05 and 0.10
            // seconds.
            foreach (var controller in inheritedTraitSlotCandidateControllers) {
                controller.BeingDisplayedAnimationDelay = delay;
                controller.OnBeingDisplayed();
                delay += listBeingDisplayedAnimationDelay;
            }

            if (waitTransitionAnimationToEnd == true) {
                //  演出の終了を待つ
                transitionAnimationFinished = false;
                // The flag was just reset; OnTransitionAnimationFinished, hooked to
                // takeCompleteCallback in GetInitializer, sets it when the take completes.
                while(transitionAnimationFinished == false)
                {
                    yield return null;
                }
            }
        }

        public override IEnumerator GetCloser(IInnerScene nextScene)
        {
            bool waitTransitionAnimationToEnd = false;
            // Clearing the matching flag before the closing take marks that the target scene may
            // not take over until the OnAbleTo... method is called.
            if (nextScene is CharacterTraitInheritanceBaseSelectScene) {
                //  CharacterTraitInheritanceBaseSelectSceneへの遷移の場合
                isAbleToTransitToBaseSelectScene = false;

                waitTransitionAnimationToEnd = true;
                transitionAnimation.Stop();
                transitionAnimation.PlayAtTime(TransitionAnimationTake.ClosingForBaseSelectScene.ToString(), 0f, false);
            }
            else if (nextScene is CharacterTraitInheritanceTraitBookSelectScene) {
                //  CharacterTraitInheritanceTraitBookSelectSceneへの遷移の場合
                isAbleToTransitToTraitBookSelectScene = false;

                waitTransitionAnimationToEnd = true;
                transitionAnimation.Stop();
                transitionAnimation.PlayAtTime(TransitionAnimationTake.ClosingForTraitBookSelectScene.ToString(), 0f, false);
            }

            if (waitTransitionAnimationToEnd == true) {
                //  演出の終了を待つ
                transitionAnimationFinished = false;
                while(transitionAnimationFinished == false)
                {
                    yield return null;
                }
            }
        }

        public override void EnteringScene()
        {
            ShowInnerSceneRoot();
            SetPanelsEnabled(true);
            SetAlpha(0.01f); // 演出でAlphaを調整するのでいきなり100％は見せない
            // traitCandidatesViewModel comes from SetSceneParams, so that must have run before
            // this scene is entered.
            UpdateSelectButton();

            // Registers the scene for back-key handling; ExittedScene removes it again.
            HistoryManager.PushBackableElem(this);
        }

        public override void EnteredScene()
        {
            base.EnteredScene();
        }

        public override void ExittedScene()
        {
            // Pops only when this scene is on top, so an element pushed later stays, and the count
            // check keeps Peek off an empty stack.
            if (1 <= HistoryManager.BackableElemStack.Count && HistoryManager.PeekBackableElem() == this) {
                HistoryManager.PopBackableElem();
            }

            // The back-key entry is removed before this block, so it is popped even if hiding
            // throws.
            try {
                HideInnerSceneRoot();
                SetPanelsEnabled(false);
            } catch (NullReferenceException) {
                //  シーン終了直後に割り込ませている処理は
                //  終了しているかもしれないので
                //  NullReferenceExceptionが発生しても
                //  気にしない
            }
        }

        public void SetSceneParams(Landetix.Model.Character.IUserCharacter userCharacter)
        {
            SetUserCharacter(userCharacter);
        }

        public void OnBackButtonTapped()
        {
            BackButtonTapped();
        }

        /// <summary>
        /// The select button is enabled only while a candidate is selected, and the slot ID is
        /// stored before the event so handlers can read the chosen slot from the facade.
        /// </summary>
        public void OnSelectButtonTapped()
        {
            //  選んだ候補の情報を保持する
            traitInheritanceFacade.InheritedTraitSlotID = traitCandidatesViewModel.SelectedCandidate.SlotID;

            SelectButtonTapped();
        }

        /// <summary>
        /// Back-key entry point from the history stack; it takes the same route as the on-screen
        /// back button.
        /// </summary>
        public void Back()
        {
            OnBackButtonTapped();
        }

        public bool IsAbleToTransitToBaseSelectScene()
        {
            return isAbleToTransitToBaseSelectScene;
        }

        public void OnAbleToTransitToBaseSelectScene()
        {
            isAbleToTransitToBaseSelectScene = true;
        }

        public bool IsAbleToTransitToTraitBookSelectScene()
        {
            return isAbleToTransitToTraitBookSelectScene;
        }

        public void OnAbleToTransitToTraitBookSelectScene()
        {
            isAbleToTransitToTraitBookSelectScene = true;
        }

        /// <summary>
        /// Shows the character's inherited trait slots as the candidates and selects the first
        /// selectable one.
        /// </summary>
        private void SetUserCharacter(Landetix.Model.Character.IUserCharacter userCharacter)
        {
            UserCharacter = userCharacter;

            IList<IInheritedTraitSlotCandidateViewModel> candidates = new List<IInheritedTraitSlotCandidateViewModel>();
            // Candidates keep the order BuildBySlots yields, which fixes which controller shows
            // which slot.
            foreach (var candidate in new InheritedTraitSlotCandidateViewBuilder().BuildBySlots(userCharacter.InheritedTraitSlots)) {
                candidates.Add(candidate);
            }
            // Binds up to the smaller of the two counts: with three controllers and two
            // candidates, the third controller gets no view model from this call. The controllers
            // come from GetInitializer, so that must have run first.
            for (int i = 0; i < inheritedTraitSlotCandidateControllers.Count && i < candidates.Count; i++) {
                inheritedTraitSlotCandidateControllers[i].ViewModel = candidates[i];
            }

            traitCandidatesViewModel = new InheritedSlotCandidatesViewModel(candidates);
            // The handler is attached before SelectFirstSelectable, so a selection change raised
            // there reaches UpdateSelectButton.
            traitCandidatesViewModel.SelectedCandidateUpdated += SelectedCandidateUpdated;
            traitCandidatesViewModel.SelectFirstSelectable();
        }

        private void SelectedCandidateUpdated(IInheritedTraitSlotCandidateViewModel candidate)
        {
            UpdateSelectButton();
        }

        private void UpdateSelectButton()
        {
            // Keeps the button in step with IsCandidateSelected, which OnSelectButtonTapped
            // depends on to find a selected candidate.
            selectButton.isEnabled = traitCandidatesViewModel.IsCandidateSelected;
        }

        private void OnTransitionAnimationFinished(AnimatorData anim, AMTakeData take)
        {
            transitionAnimationFinished = true;
        }

        private void BaseCharacterLongTapped(Landetix.GameComponent.Character.Controller.BaseCharacterController baseCharacterController)
        {
            // Reports the character stored by SetSceneParams.
            ShowingCharacterDetail(UserCharacter);
        }
    }
}
