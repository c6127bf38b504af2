/*
 * Displays one inherited-trait slot candidate from its view model and forwards taps back to it.
 * Assigning ViewModel moves the IsSelectedChanged subscription to the new model and redraws the
 * slot in one of three states: locked, open and empty, or open with a trait. Afterwards only the
 * selected highlight follows the model's events. OnBeingDisplayed hides the widget and starts a
 * coroutine that reveals it and plays the list-in animation after BeingDisplayedAnimationDelay
 * seconds.
 */
using System.Collections;
using UnityEngine;

using Landetix.GameComponent.Common.UI;
using Landetix.Model.Character.TraitInheritance;

namespace Landetix.GameComponent.CharacterTraitInheritance.Controller
{
    public class InheritedTraitSlotCandidateController : GameBehaviour
    {
        [SerializeField]
        private UILabel traitNameLabel;

        [SerializeField]
        private UILabel traitDescriptionLabel;

        [SerializeField]
        private UILabel traitCategoryLabel;

        [SerializeField]
        private GameObject traitCategoryGameObject;

        [SerializeField]
        private UILabel slotOpenConditionLabel;

        [SerializeField]
        private GameObject slotOpenConditionGameObject;

        [SerializeField]
        private UILabel statusLabel;

        [SerializeField]
        private GameObject disabledGameObject;

        [SerializeField]
        private UISprite selectedSprite;

        [SerializeField]
        private Animation contentAnimation;

        private IInheritedTraitSlotCandidateViewModel viewModel;
        public IInheritedTraitSlotCandidateViewModel ViewModel
        {
            get { return viewModel; }
            set { SetViewModel(value); }
        }

        /// <summary>
        /// Seconds to wait before the entry appears. It is read when OnBeingDisplayed starts the
        /// coroutine.
        /// </summary>
        public float BeingDisplayedAnimationDelay { get; set; }

        public IEnumerator GetInitializer()
        {
            yield break;
        }

        /// <summary>
        /// While this object's x scale is above 1, the selected sprite is marked changed every
        /// frame so NGUI rebuilds it at the current scale.
        /// </summary>
        public void Update()
        {
            if (1f < this.transform.localScale.x)
            {
                selectedSprite.MarkAsChanged();
            }
        }

        public void OnTapped()
        {
            ViewModel.OnTapped();
        }

        public void OnBeingDisplayed()
        {
            // Alpha 0.01 keeps the entry nearly invisible until the delayed routine sets it back
            // to 1.
            this.gameObject.GetComponent<UIWidget>().alpha = 0.01f;
            this.StartCoroutine(GetBeingDisplayedRoutine(BeingDisplayedAnimationDelay));
        }

        private void SetViewModel(IInheritedTraitSlotCandidateViewModel viewModel)
        {
            // The handler is removed from the old model before the new one is hooked up, so the
            // replaced model stops driving this slot's highlight.
            if (this.viewModel != null)
            {
                this.viewModel.IsSelectedChanged -= SelectedChanged;
            }

            this.viewModel = viewModel;

            if (this.viewModel != null)
            {
                this.viewModel.IsSelectedChanged += SelectedChanged;
            }

            // An open slot shows its description and name and hides the unlock condition. The
            // status label appears only when no trait is set, and the category appears only when a
            // trait is set.
            if (ViewModel.IsOpened == true)
            {
                if (ViewModel.TraitID == null)
                {
                    statusLabel.enabled = true;
                    statusLabel.text = "空き";
                    NGUITools.SetActive(traitCategoryGameObject, false);
                }
                else
                {
                    statusLabel.enabled = false;
                    traitCategoryLabel.text = ViewModel.TraitTypeString;
                    NGUITools.SetActive(traitCategoryGameObject, true);
                }

                traitDescriptionLabel.text = ViewModel.TraitDescription;
                traitNameLabel.text = ViewModel.TraitName;

                NGUITools.SetActive(slotOpenConditionGameObject, false);
            }
            else
            {
                // Locked slot: shows the status text and unlock condition, and blanks the name and
                // description.
                statusLabel.enabled = true;
                statusLabel.text = "未解放";

                slotOpenConditionLabel.text = ViewModel.OpenCondition;
                traitDescriptionLabel.text = string.Empty;
                traitNameLabel.text = string.Empty;

                NGUITools.SetActive(traitCategoryGameObject, false);
                NGUITools.SetActive(slotOpenConditionGameObject, true);
            }

            selectedSprite.enabled = viewModel.IsSelected;

            // Unselectable slots show the disabled overlay and turn off the collider, so taps do
            // not reach OnTapped.
            NGUITools.SetActive(disabledGameObject, ! ViewModel.IsSelectable);

            GetComponent<Collider>().enabled = ViewModel.IsSelectable;
        }

        /// <summary>
        /// Reads IsSelected from the model passed in rather than from the bool argument.
        /// </summary>
        private void SelectedChanged(IInheritedTraitSlotCandidateViewModel viewModel, bool isSelected)
        {
            selectedSprite.enabled = viewModel.IsSelected;
        }

        IEnumerator GetBeingDisplayedRoutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            this.gameObject.GetComponent<UIWidget>().alpha = 1.0f;
            contentAnimation.Play("ListIN");
            yield break;
        }
    }
}
