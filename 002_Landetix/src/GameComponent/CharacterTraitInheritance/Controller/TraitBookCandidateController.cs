/*
 * Displays one trait book candidate from its view model and forwards taps back to it. Assigning
 * ViewModel moves the IsSelectedChanged subscription to the new model and redraws everything
 * through UpdateView, and later selection changes only toggle the highlight sprite.
 * OnBeingDisplayed hides the widget and starts a coroutine that reveals it and plays the list-in
 * animation after BeingDisplayedAnimationDelay seconds.
 */
using System.Collections;
using UnityEngine;

using Landetix.GameComponent.Common.UI;
using Landetix.Model.Character.TraitInheritance;

namespace Landetix.GameComponent.CharacterTraitInheritance.Controller
{
    public class TraitBookCandidateController : GameBehaviour
    {
        [SerializeField]
        private UILabel traitBookNameLabel;

        [SerializeField]
        private UILabel traitDescriptionLabel;

        [SerializeField]
        private UINumber traitBookNumNumber;

        [SerializeField]
        private GameObject disabledGameObject;

        [SerializeField]
        private UISprite selectedSprite;

        [SerializeField]
        private Animation contentAnimation;

        [SerializeField]
        private Collider buttonCollider;

        /// <summary>
        /// Object whose x scale is watched in Update to decide when the selected sprite needs
        /// rebuilding.
        /// </summary>
        [SerializeField]
        private GameObject scaleObserveGameObject;

        private ITraitBookCandidateViewModel viewModel;

        public ITraitBookCandidateViewModel ViewModel
        {
            get { return viewModel; }
            set { SetViewModel(value); }
        }

        public float BeingDisplayedAnimationDelay { get; set; }

        public IEnumerator GetInitializer()
        {
            yield break;
        }

        /// <summary>
        /// While the watched object's x scale is above 1, the selected sprite is marked changed
        /// every frame so NGUI redraws it at that scale.
        /// </summary>
        public void Update()
        {
            if (1f < this.scaleObserveGameObject.transform.localScale.x)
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

        /// <summary>
        /// With a null model nothing is touched, so after detaching, the labels keep whatever they
        /// last showed.
        /// </summary>
        public void UpdateView()
        {
            if (ViewModel != null)
            {
                selectedSprite.enabled = ViewModel.IsSelected;

                traitBookNameLabel.text = ViewModel.TraitBookName;
                traitDescriptionLabel.text = ViewModel.TraitDescription;
                // TraitBookNum is cast to int for display.
                traitBookNumNumber.Number = (int) ViewModel.TraitBookNum;

                // Unselectable books show the disabled overlay, and buttonCollider is turned off
                // so taps do not reach OnTapped.
                NGUITools.SetActive(disabledGameObject, ! ViewModel.IsSelectable);

                buttonCollider.enabled = ViewModel.IsSelectable;
            }
        }

        /// <summary>
        /// A null value is accepted. ListedTraitBook passes null on detach, which unsubscribes from
        /// the old model and leaves the view as it was.
        /// </summary>
        private void SetViewModel(ITraitBookCandidateViewModel viewModel)
        {
            if (this.viewModel != null)
            {
                this.viewModel.IsSelectedChanged -= SelectedChanged;
            }

            this.viewModel = viewModel;

            if (this.viewModel != null)
            {
                this.viewModel.IsSelectedChanged += SelectedChanged;
            }

            this.UpdateView();
        }

        /// <summary>
        /// Only the highlight is refreshed, and it reads IsSelected from the model rather than the
        /// bool argument.
        /// </summary>
        private void SelectedChanged(ITraitBookCandidateViewModel viewModel, bool isSelected)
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
