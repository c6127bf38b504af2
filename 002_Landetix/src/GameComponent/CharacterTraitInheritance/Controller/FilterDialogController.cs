/*
 * Runs a full-screen dialog for choosing one trait-book filter type from six toggle buttons. Open
 * records the starting filter and sets exactly one toggle on. Clicking any toggle moves the
 * current filter to that button and redraws all six, so they act as a radio group. Yes closes the
 * dialog and reports the chosen filter. No and cancel raise their own events without a filter.
 */
using System;
using UnityEngine;
using Landetix.Model;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Character.TraitInheritance;

namespace Landetix.GameComponent.CharacterTraitInheritance.Controller
{
    public class FilterDialogController : FullScreenDialogBase
    {
        /// <summary>
        /// Every event starts with an empty handler, so raising it never hits a null delegate even
        /// when nothing has subscribed.
        /// </summary>
        public event Action<TraitBookCandidatesViewModel.FilterType> YesSelected = (filterType) => { };
        public event Action NoSelected = () => { };
        public event Action Cancelled = () => { };

        /// <summary>
        /// The six toggle buttons are assigned in the inspector, one for each FilterType value.
        /// </summary>
        [SerializeField]
        private UIToggleAdditiveButtonController noneButton;

        [SerializeField]
        private UIToggleAdditiveButtonController attackButton;

        [SerializeField]
        private UIToggleAdditiveButtonController defenseButton;

        [SerializeField]
        private UIToggleAdditiveButtonController abnormalStateButton;

        [SerializeField]
        private UIToggleAdditiveButtonController cureButton;

        [SerializeField]
        private UIToggleAdditiveButtonController specialButton;

        /// <summary>
        /// Holds the filter shown as selected. Open sets it, and each button click replaces it.
        /// </summary>
        private TraitBookCandidatesViewModel.FilterType currentFilterType;

        /// <summary>
        /// Close runs before YesSelected fires. The value passed is the last filter clicked, or the
        /// one given to Open if no button was clicked.
        /// </summary>
        public void Yes()
        {
            this.Close();
            YesSelected(currentFilterType);
        }

        /// <summary>
        /// Leaves the choice unreported. NoSelected carries no filter.
        /// </summary>
        public void No()
        {
            this.Close();
            NoSelected();
        }

        /// <summary>
        /// Example: Open(Attack) sets currentFilterType to Attack and turns on only the attack
        /// toggle before the dialog is shown.
        /// </summary>
        public void Open(TraitBookCandidatesViewModel.FilterType filterType)
        {
            this.currentFilterType = filterType;
            this.InitializeAllButtons(filterType);
            this.Open();
        }

        #region Overrides of FullScreenDialogBase

        /// <summary>
        /// Only raises Cancelled. Unlike Yes and No, this method does not call Close itself.
        /// </summary>
        protected override void OnCancel()
        {
            Cancelled();
        }

        #endregion

        #region Private Method

        /// <summary>
        /// Each button is paired with its own FilterType. The isOn flag is true for exactly the one
        /// that matches filterType.
        /// </summary>
        private void InitializeAllButtons(TraitBookCandidatesViewModel.FilterType filterType)
        {
            InitializeButton(noneButton, TraitBookCandidatesViewModel.FilterType.None, filterType == TraitBookCandidatesViewModel.FilterType.None);
            InitializeButton(attackButton, TraitBookCandidatesViewModel.FilterType.Attack, filterType == TraitBookCandidatesViewModel.FilterType.Attack);
            InitializeButton(defenseButton, TraitBookCandidatesViewModel.FilterType.Defense, filterType == TraitBookCandidatesViewModel.FilterType.Defense);
            InitializeButton(abnormalStateButton, TraitBookCandidatesViewModel.FilterType.AbnormalState, filterType == TraitBookCandidatesViewModel.FilterType.AbnormalState);
            InitializeButton(cureButton, TraitBookCandidatesViewModel.FilterType.Cure, filterType == TraitBookCandidatesViewModel.FilterType.Cure);
            InitializeButton(specialButton, TraitBookCandidatesViewModel.FilterType.Special, filterType == TraitBookCandidatesViewModel.FilterType.Special);
        }

        /// <summary>
        /// Registers a click handler that captures this button's filterType and sets its starting
        /// toggle state. Example: after Open(Attack), clicking the cure button sets
        /// currentFilterType to Cure, then turns cure on and attack off.
        /// </summary>
        private void InitializeButton(UIToggleAdditiveButtonController controller, TraitBookCandidatesViewModel.FilterType filterType, bool isOn)
        {
            controller.Clicked += () =>
            {
                currentFilterType = filterType;
                UpdateAllButtons(currentFilterType);
            };

            UpdateButton(controller, filterType, isOn);
        }

        /// <summary>
        /// Recomputes the on/off state of all six toggles from a single filter, so exactly one
        /// stays on.
        /// </summary>
        private void UpdateAllButtons(TraitBookCandidatesViewModel.FilterType filterType)
        {
            UpdateButton(noneButton, TraitBookCandidatesViewModel.FilterType.None, filterType == TraitBookCandidatesViewModel.FilterType.None);
            UpdateButton(attackButton, TraitBookCandidatesViewModel.FilterType.Attack, filterType == TraitBookCandidatesViewModel.FilterType.Attack);
            UpdateButton(defenseButton, TraitBookCandidatesViewModel.FilterType.Defense, filterType == TraitBookCandidatesViewModel.FilterType.Defense);
            UpdateButton(abnormalStateButton, TraitBookCandidatesViewModel.FilterType.AbnormalState, filterType == TraitBookCandidatesViewModel.FilterType.AbnormalState);
            UpdateButton(cureButton, TraitBookCandidatesViewModel.FilterType.Cure, filterType == TraitBookCandidatesViewModel.FilterType.Cure);
            UpdateButton(specialButton, TraitBookCandidatesViewModel.FilterType.Special, filterType == TraitBookCandidatesViewModel.FilterType.Special);
        }

        /// <summary>
        /// Delegates to the toggle controller's Initialize with the on/off flag.
        /// </summary>
        private void UpdateButton(UIToggleAdditiveButtonController controller, TraitBookCandidatesViewModel.FilterType filterType, bool isOn)
        {
            controller.Initialize(isOn);
        }

        #endregion
    }
}
