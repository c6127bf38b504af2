/*
 * Adapts a trait book candidate view model for a scrollable grid that attaches pooled GameObjects
 * to entries. Initialize binds the model to the attached object's TraitBookCandidateController,
 * and BeforeDetach unbinds it so the object can be reused. The model stays with this entry between
 * attachments.
 */
using UnityEngine;

using Landetix.GameComponent.Common.UI;
using Landetix.Model.Character.TraitInheritance;

namespace Landetix.GameComponent.CharacterTraitInheritance.Controller
{
    public class ListedTraitBook : IScrollableGridContent
    {
        private ITraitBookCandidateViewModel viewModel;

        private TraitBookCandidateController traitBookCandidateController;

        public ListedTraitBook(ITraitBookCandidateViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public float BeingDisplayedAnimationDelay { get; set; }

        /// <summary>
        /// This entry has no content object of its own. Its view comes from the GameObject the grid
        /// attaches.
        /// </summary>
        public bool HasOriginalContent
        {
            get { return false; }
        }

        public GameObject OriginalContent
        {
            get { return null; }
        }

        public ITraitBookCandidateViewModel ViewModel
        {
            get { return viewModel; }
        }

        public bool IsAttached
        {
            get { return traitBookCandidateController != null; }
        }

        /// <summary>
        /// Expects the attached object to carry a TraitBookCandidateController. Setting ViewModel
        /// subscribes to the model and draws it immediately.
        /// </summary>
        public void Initialize(GameObject gameObject)
        {
            traitBookCandidateController = gameObject.GetComponent<TraitBookCandidateController>();
            traitBookCandidateController.ViewModel = viewModel;
        }

        /// <summary>
        /// Clearing ViewModel removes the controller's selection handler from this model before the
        /// reference is dropped, so IsAttached turns false.
        /// </summary>
        public void BeforeDetach(GameObject gameObject)
        {
            traitBookCandidateController.ViewModel = null;
            traitBookCandidateController = null;
        }

        /// <summary>
        /// Does nothing while detached. The next Initialize redraws from the model anyway.
        /// </summary>
        public void UpdateView()
        {
            if (this.traitBookCandidateController != null)
            {
                this.traitBookCandidateController.UpdateView();
            }
        }

        /// <summary>
        /// Passes the stored delay to the controller right before it starts its appear routine.
        /// Like UpdateView, it does nothing while detached.
        /// </summary>
        public void OnBeingDisplayed()
        {
            if (this.traitBookCandidateController != null)
            {
                this.traitBookCandidateController.BeingDisplayedAnimationDelay = BeingDisplayedAnimationDelay;
                this.traitBookCandidateController.OnBeingDisplayed();
            }
        }
    }
}
