/*
 * Drives a confirmation panel for swapping one deck character for a candidate. The left status
 * view shows the character being replaced, and the right view shows the chosen candidate with the
 * replaced character's stats attached for comparison. GetInitializer must run first: it stores the
 * resource cache, initializes both status views and subscribes to long-tap and list-index events.
 * GetOpeningAnimation then loads a SwapRequestModel, fills the candidate list and selects the
 * default candidate. Arrow clicks and list index changes also go through SelectChandidate, which
 * rebuilds the right view, sets the alert and label sprites and enables or disables the swap
 * button, while button clicks and long taps are only passed outward through events.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.DeckOrganize;
using UnityEngine;

#endregion

namespace Landetix.GameComponent.DeckOrganize.Controller
{
    public class DeckCharacterSwapConfirmController : GameBehaviour
    {
        /// <summary>
        /// Left status view. Its view model is set once per opening, and SelectChandidate copies
        /// its life, attack, defense and wisdom onto each candidate view.
        /// </summary>
        [SerializeField]
        private Character.Controller.CharacterStatusController formerCharacterController;

        /// <summary>
        /// Right status view, rebuilt every time a candidate is selected.
        /// </summary>
        [SerializeField]
        private Character.Controller.CharacterStatusController latterCharacterController;

        /// <summary>
        /// Shown only when no alert is raised and the candidate has no unit ID.
        /// </summary>
        [SerializeField]
        private UISprite swapLabelSprite;

        /// <summary>
        /// Shown instead of the swap label when no alert is raised and the candidate has a unit ID.
        /// </summary>
        [SerializeField]
        private UISprite unitLabelSprite;

        /// <summary>
        /// Activated whenever any of the four error checks in SelectChandidate fails.
        /// </summary>
        [SerializeField]
        private UISprite alertBackgroundSprite;

        [SerializeField]
        private UISprite alertSameNameSprite;

        [SerializeField]
        private UISprite alertCostOverSprite;

        [SerializeField]
        private UIButton swapButton;

        /// <summary>
        /// Both arrows are disabled by UpdateArrowSprite when there is exactly one candidate.
        /// </summary>
        [SerializeField]
        private UIButton leftArrowButton;

        [SerializeField]
        private UIButton rightArrowButton;

        [SerializeField]
        private CharacterCandidateListController characterCandidateListController;

        [SerializeField]
        private MateAnimatorExt.AnimatorData mainAnimatorData;

        [SerializeField]
        private UISprite alertRarityCostOverSprite;

        [SerializeField]
        private UISprite alertExtraFeatureUnMatchSprite;

        /// <summary>
        /// Take names are passed to the animator as enum names through ToString, so renaming a
        /// member changes which take is played.
        /// </summary>
        private enum MainAnimationTake
        {
            Opening,
            Closing,
        }

        private IResourceCache resourceCache;

        /// <summary>
        /// Assigned by GetOpeningAnimation; the arrow handlers, index handler and long-tap handlers
        /// all read it, so they rely on an opening having run first.
        /// </summary>
        private SwapRequestModel swapRequestModel;

        /// <summary>
        /// Each event starts with an empty delegate, so it can be invoked without a null check.
        /// </summary>
        public event Action SwapButtonClicked = () => { };
        public event Action CancelButtonClicked = () => { };
        public event Action<ISpecialFeatureUserCharacter> CharacterDetailRequested = _ => { };

        public ISpecialFeatureUserCharacter SelectedUserCharacterModel
        {
            get
            {
                return characterCandidateListController.
                    SelectedSpecialFeatureUserCharacterModel;
            }
        }

        /// <summary>
        /// Drains each nested initializer by hand with MoveNext and yield, so the caller's
        /// coroutine steps through the former view's setup and then the latter's.
        /// </summary>
        public IEnumerator GetInitializer(
            IResourceCache resourceCache)
        {
            this.resourceCache = resourceCache;

            IEnumerator formerInitializer = formerCharacterController.GetInitializer(
                Character.Controller.CharacterStatusViewType.Red,
                Character.Controller.TraitDisplayState.InnateTrait);
            while (formerInitializer.MoveNext())
            {
                yield return formerInitializer.Current;
            }

            formerCharacterController.IsLongTapIconEnabled = true;
            // Handlers are added on every call, so calling the initializer twice would subscribe
            // twice.
            formerCharacterController.BaseCharacterLongTapped +=
                FormerCharacterLongTapped;

            IEnumerator latterInitializer = latterCharacterController.GetInitializer(
                Character.Controller.CharacterStatusViewType.Red,
                Character.Controller.TraitDisplayState.InnateTrait);
            while (latterInitializer.MoveNext())
            {
                yield return latterInitializer.Current;
            }

            latterCharacterController.IsLongTapIconEnabled = true;
            latterCharacterController.BaseCharacterLongTapped +=
                LatterCharacterLongTapped;

            characterCandidateListController.ShowingIndexUpdated +=
                OnCharacterIndexUpdated;
        }

        /// <summary>
        /// The work happens on the first MoveNext and then the enumerator ends. The animation is
        /// started but not waited on.
        /// </summary>
        public IEnumerator GetOpeningAnimation(
            SwapRequestModel swapRequestModel)
        {
            this.swapRequestModel = swapRequestModel;
            // Controllers are added in Candidates order, so list indexes and Candidates indexes
            // refer to the same character.
            IList<ICandidateCharacterController> contents =
                new List<ICandidateCharacterController>();
            foreach (ISpecialFeatureUserCharacter userCharacterModel in
                this.swapRequestModel.Candidates)
            {
                contents.Add(new SpecialFeatureUserCharacterCandidateController(
                    resourceCache, userCharacterModel));
            }
            characterCandidateListController.Contents = contents;
            characterCandidateListController.DefaultIndex = swapRequestModel.DefaultCandidateIndex;

            var builder =
                new SpecialFeatureUserCharacterStatusViewBuilder();
            SpecialFeatureUserCharacterStatusViewModel formerCharacterViewModel =
                builder.BuildByUserCharacter(swapRequestModel.FormerUserCharacter);
            // The former view model must be assigned before SelectChandidate runs, because that
            // method reads the former stats from it.
            formerCharacterViewModel.UnitID =
                swapRequestModel.FormerCharacterUnitID;
            formerCharacterController.CharacterStatusViewModel =
                formerCharacterViewModel;

            UpdateArrowSprite();

            SelectChandidate(swapRequestModel.DefaultCandidateIndex);

            // Stopping first makes the take restart even if an earlier animation is still playing.
            mainAnimatorData.Stop();
            mainAnimatorData.PlayAtTime(MainAnimationTake.Opening.ToString());

            yield break;
        }

        public IEnumerator GetClosingAnimation()
        {
            mainAnimatorData.Stop();
            mainAnimatorData.PlayAtTime(MainAnimationTake.Closing.ToString());

            yield break;
        }

        public void OnSwapButtonClicked()
        {
            SwapButtonClicked();
        }

        public void OnCancelButtonClicked()
        {
            CancelButtonClicked();
        }

        #region Candidates

        /// <summary>
        /// Wraps to the last candidate. For example, with 3 candidates, index 0 becomes -1 and then
        /// 2.
        /// </summary>
        public void OnLeftArrowClicked()
        {
            int index = characterCandidateListController.ShowingIndex - 1;
            if (index < 0)
            {
                index = swapRequestModel.Candidates.Count - 1;
            }

            characterCandidateListController.ShowContent(index);

            SelectChandidate(index);
        }

        /// <summary>
        /// Wraps to the first candidate. For example, with 3 candidates, index 2 becomes 3 and then
        /// 0.
        /// </summary>
        public void OnRightArrowClicked()
        {
            int index = characterCandidateListController.ShowingIndex + 1;
            if (swapRequestModel.Candidates.Count <= index)
            {
                index = 0;
            }

            characterCandidateListController.ShowContent(index);

            SelectChandidate(index);
        }

        /// <summary>
        /// Any count other than exactly one enables both arrows.
        /// </summary>
        private void UpdateArrowSprite()
        {
            if (swapRequestModel.Candidates.Count == 1)
            {
                leftArrowButton.isEnabled = false;
                rightArrowButton.isEnabled = false;

                return;
            }

            leftArrowButton.isEnabled = true;
            rightArrowButton.isEnabled = true;
        }

        /// <summary>
        /// Builds the candidate's view as it would look after being placed in the former slot, then
        /// works out the alerts and whether the swap is allowed.
        /// </summary>
        private void SelectChandidate(int index)
        {
            ISpecialFeatureUserCharacter userCharacterModel =
                swapRequestModel.Candidates[index];

            // Applies the prospective character-type effects, so the displayed stats reflect the
            // candidate in the former character's slot.
            var latterOrganizedUserCharacter =
                GetOrganizedUserCharacter(userCharacterModel);

            var builder =
                new SpecialFeatureUserCharacterStatusViewBuilder();
            var latterViewModel =
                builder.BuildByUserCharacter(latterOrganizedUserCharacter);
            latterViewModel.UnitID =
                swapRequestModel.UnitID(userCharacterModel);
            latterViewModel.FormerLife =
                formerCharacterController.CharacterStatusViewModel.
                CharacterLife;
            latterViewModel.FormerAttack =
                formerCharacterController.CharacterStatusViewModel.
                CharacterAttack;
            latterViewModel.FormerDefense =
                formerCharacterController.CharacterStatusViewModel.
                CharacterDefense;
            latterViewModel.FormerWisdom =
                formerCharacterController.CharacterStatusViewModel.
                CharacterWisdom;
            latterCharacterController.CharacterStatusViewModel =
                latterViewModel;

            // The cost checks return numbers, and any nonzero result counts as an error.
            var hasCostOverError =
                swapRequestModel.HasCostOverError(userCharacterModel) != 0;
            var hasRarityCostOverError =
                swapRequestModel.HasRarityCostOverError(userCharacterModel) != 0;
            var hasSameNameError =
                swapRequestModel.HasSameNameError(userCharacterModel);
            // Picking the character being replaced disables the swap without raising any alert.
            var isOwner =
                swapRequestModel.FormerUserCharacter.InstanceID ==
                userCharacterModel.InstanceID;
            // A true result here is treated as the extra-feature mismatch error.
            var hasExtraFeatureUnMatchError =
                swapRequestModel.HasExtraFeatureMatch(userCharacterModel);
            // Each alert sprite is switched On or Off separately, so several errors can show at
            // once. The swap and unit labels are left unchanged in this branch.
            if (hasCostOverError || hasSameNameError || hasRarityCostOverError ||
                hasExtraFeatureUnMatchError)
            {
                NGUITools.SetActive(alertBackgroundSprite.gameObject, true);
                alertCostOverSprite.spriteName =
                    GetCostOverSpriteName(hasCostOverError);
                alertSameNameSprite.spriteName =
                    GetSameNameSpriteName(hasSameNameError);
                alertRarityCostOverSprite.spriteName =
                    GetRarityCostOverSpriteName(hasRarityCostOverError);
                alertExtraFeatureUnMatchSprite.spriteName =
                    GetExtraFeatureUnMatchSpriteName(hasExtraFeatureUnMatchError);
            }
            else
            {
                NGUITools.SetActive(alertBackgroundSprite.gameObject, false);
                // UnitID is nullable. For example, a UnitID of 2 gives the sprite
                // "StatusLabelUnit2".
                if (latterViewModel.UnitID != null)
                {
                    NGUITools.SetActive(swapLabelSprite.gameObject, false);
                    NGUITools.SetActive(unitLabelSprite.gameObject, true);
                    unitLabelSprite.spriteName =
                        GetUnitLabelSpriteName(latterViewModel.UnitID.Value);
                }
                else
                {
                    NGUITools.SetActive(swapLabelSprite.gameObject, true);
                    NGUITools.SetActive(unitLabelSprite.gameObject, false);
                }
            }
            // The swap is allowed only when all four checks pass and the candidate is a different
            // instance from the former character.
            swapButton.isEnabled = !hasCostOverError && !hasSameNameError &&
                                   !hasRarityCostOverError && !hasExtraFeatureUnMatchError && !isOwner;
        }

        /// <summary>
        /// Keeps the right view in step when the candidate list changes its shown index by itself.
        /// </summary>
        private void OnCharacterIndexUpdated(int index)
        {
            SelectChandidate(index);
        }

        #endregion

        #region Long Tab Action

        /// <summary>
        /// Reports the former character as stored in the request, without prospective type effects.
        /// </summary>
        private void FormerCharacterLongTapped(
            Character.Controller.BaseCharacterController characterController)
        {
            CharacterDetailRequested(swapRequestModel.FormerUserCharacter);
        }

        /// <summary>
        /// Reports the selected candidate with effects for the former slot, matching what the right
        /// view displays.
        /// </summary>
        private void LatterCharacterLongTapped(
            Character.Controller.BaseCharacterController characterController)
        {
            var organizedUserCharacter =
                GetOrganizedUserCharacter(SelectedUserCharacterModel);

            CharacterDetailRequested(organizedUserCharacter);
        }

        /// <summary>
        /// Computes the type-effect application as though the candidate occupied the former
        /// character's slot, then wraps the candidate together with that result.
        /// </summary>
        private IOrganizedSpecialFeatureUserCharacter GetOrganizedUserCharacter(
            ISpecialFeatureUserCharacter userCharacter)
        {
            CharacterTypeEffectApplicationModel applicationModel = null;
            applicationModel =
                swapRequestModel.ProspectedCharacterTypeEffectApplicationModel(
                    swapRequestModel.FormerCharacterSlotID, userCharacter);

            return new OrganizedSpecialFeatureUserCharacterModel(
                                userCharacter, applicationModel);
        }

        #endregion

        #region Sprite Name

        private string GetUnitLabelSpriteName(byte unitID)
        {
            return string.Format("StatusLabelUnit{0}", unitID);
        }

        /// <summary>
        /// The sprite name is built from a fixed prefix plus On or Off, for example
        /// "StatusAlertCostOverOn" when there is an error.
        /// </summary>
        private string GetCostOverSpriteName(bool hasError)
        {
            return string.Format("StatusAlertCostOver{0}", hasError ? "On" : "Off");
        }

        private string GetRarityCostOverSpriteName(bool hasError)
        {
            return string.Format("StatusAlertRarityCostOver{0}", hasError ? "On" : "Off");
        }

        private string GetExtraFeatureUnMatchSpriteName(bool hasError)
        {
            return string.Format("StatusAlertExtraFeatureUnMatch{0}", hasError ? "On" : "Off");
        }

        private string GetSameNameSpriteName(bool hasError)
        {
            return string.Format("StatusAlertSameName{0}", hasError ? "On" : "Off");
        }

        #endregion
    }
}
