/*
 * Shows one trait candidate from a view model: its name, description, category, trait book count
 * and a selected marker, or a "no trait" state when the model is null. Assigning ViewModel moves
 * the IsSelectedChanged subscription from the old model to the new one and redraws every field.
 * Later selection changes only toggle the selected sprite. Taps are passed to the model.
 * OnBeingDisplayed keeps the widget almost invisible for a delay, then restores it and plays the
 * ListIN animation.
 */
using System.Collections;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Character.TraitTransmission;
using UnityEngine;

namespace Landetix.GameComponent.CharacterTraitTransmission.Controller
{

    public class TraitCandidateController : GameBehaviour
    {

        [SerializeField]
        private UILabel traitNameLabel;

        [SerializeField]
        private GameObject traitBookNumGameObject;

        [SerializeField]
        private UINumber traitBookNumNumber;      

        [SerializeField]
        private UILabel traitDescriptionLabel;

        [SerializeField]
        private UILabel traitCategoryLabel;

        [SerializeField]
        private GameObject traitCategoryGameObject;

        [SerializeField]
        private UILabel noTraitLabel;

        [SerializeField]
        private GameObject disabledGameObject;

        [SerializeField]
        private UISprite selectedSprite;

        [SerializeField]
        private Animation contentAnimation;

        private ITraitCandidateViewModel viewModel;

        public ITraitCandidateViewModel ViewModel
        {
            get
            {
                return viewModel;
            }
            set
            {
                SetViewModel(value);
            }
        }

        public float BeingDisplayedAnimationDelay { get; set; }

        /// <summary>
        /// Yields nothing, so a caller that drains it finishes at once.
        /// </summary>
        public IEnumerator GetInitializer()
        {
            yield break;
        }

        private void SetViewModel(ITraitCandidateViewModel viewModel)
        {
            // Unsubscribing from the previous model stops it from toggling this view after it has
            // been replaced.
            if (this.viewModel != null)
            {
                this.viewModel.IsSelectedChanged -= SelectedChanged;
            }

            this.viewModel = viewModel;
            if (this.viewModel != null)
            {
                this.viewModel.IsSelectedChanged += SelectedChanged;
            }


            // With no model, text is cleared, the disabled overlay is shown and the collider is
            // turned off, so the empty slot cannot be tapped.
            if (ViewModel == null)
            {
                ((MonoBehaviour)noTraitLabel).enabled = true;

                traitNameLabel.text = string.Empty;
                traitDescriptionLabel.text = string.Empty;
                ((MonoBehaviour)selectedSprite).enabled = false;
                NGUITools.SetActive(traitBookNumGameObject, false);
                NGUITools.SetActive(traitCategoryGameObject, false);
                NGUITools.SetActive(disabledGameObject, true);

                gameObject.GetComponent<Collider>().enabled = false;
            }
            else
            {
                ((MonoBehaviour)noTraitLabel).enabled = false;

                traitNameLabel.text = ViewModel.TraitName;

                ((MonoBehaviour)selectedSprite).enabled = ViewModel.IsSelected;

                // The count object shows only for one or more books; for example a count of 0
                // hides it, though the number is still written.
                NGUITools.SetActive(traitBookNumGameObject, ViewModel.TraitBookNum >= 1);
                NGUITools.SetActive(traitCategoryGameObject, true);
                traitBookNumNumber.Number = (int)ViewModel.TraitBookNum;

                traitDescriptionLabel.text = ViewModel.TraitDescription;

                traitCategoryLabel.text = ViewModel.TraitTypeString;

                // The overlay and the collider both follow IsSelectable, so an unselectable
                // candidate looks disabled and takes no taps.
                NGUITools.SetActive(disabledGameObject, !ViewModel.IsSelectable);

                this.gameObject.GetComponent<Collider>().enabled = ViewModel.IsSelectable;
            }
        }

        private void SelectedChanged(ITraitCandidateViewModel viewModel, bool isSelected)
        {
            ((MonoBehaviour)selectedSprite).enabled = viewModel.IsSelected;
        }

        /// <summary>
        /// While the object is scaled above 1 on x, the selected sprite is marked changed every
        /// frame.
        /// </summary>
        public void Update()
        {
            if (transform.localScale.x > 1)
            {
                selectedSprite.MarkAsChanged();
            }
        }

        /// <summary>
        /// Needs a non-null ViewModel; the null state turns the collider off.
        /// </summary>
        public void OnTapped()
        {
            ViewModel.OnTapped();
        }

        public void OnBeingDisplayed()
        {
            // Alpha stays at 0.01 until the routine below has waited the delay.
            base.gameObject.GetComponent<UIWidget>().alpha = 0.01f;
            StartCoroutine(GetBeingDisplayedRoutine(BeingDisplayedAnimationDelay));
        }

        private IEnumerator GetBeingDisplayedRoutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            base.gameObject.GetComponent<UIWidget>().alpha = 1f;
            contentAnimation.Play("ListIN");
        }
    }
}
