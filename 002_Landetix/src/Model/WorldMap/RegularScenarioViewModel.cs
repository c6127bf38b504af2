/*
 * Represents one regular scenario on the world map and passes clicks on to listeners.
 * SelectScenario and DeselectScenario update IsSelected and raise the Select and Deselect events,
 * which WorldViewModel subscribes to so that only one scenario stays selected. Selection is
 * ignored until CanTap is set, and every constructor sets it to false. Focus and FocusOut only
 * raise their events and change no state.
 */
using System;

using Landetix.Model.Scenario;

namespace Landetix.Model.WorldMap
{
    public class RegularScenarioViewModel
    {

        ScenarioModel scenarioModel;

        bool canTap;

        bool isDisplayed;

        /// <summary>
        /// Each event starts with an empty handler, so raising it never needs a null check even
        /// when nothing has subscribed.
        /// </summary>
        public event Action<RegularScenarioViewModel> Select = a => { };

        public event Action<RegularScenarioViewModel> Deselect = a => { };

        public event Action<RegularScenarioViewModel> Focus = a => { };

        public event Action<RegularScenarioViewModel> FocusOut = a => { };

        /// <summary>
        /// Starts unselected and displayed, and cannot be tapped until CanTap is set.
        /// </summary>
        public RegularScenarioViewModel(ScenarioModel scenarioModel)
        {
            this.scenarioModel = scenarioModel;
            IsSelected = false;
            IsDisplayed = true;
            CanTap = false;
        }

        /// <summary>
        /// Even when built as selected, CanTap stays false here. WorldViewModel's selected
        /// constructor is what enables tapping for the preselected entry.
        /// </summary>
        public RegularScenarioViewModel(ScenarioModel scenarioModel, bool isSelected)
        {
            this.scenarioModel = scenarioModel;
            IsSelected = isSelected;
            IsDisplayed = true;
            CanTap = false;
        }

        public ScenarioModel Model
        {
            get
            {
                return scenarioModel;
            }
        }

        public uint ID
        {
            get
            {
                return scenarioModel.ID;
            }
        }

        public string Title
        {
            get
            {
                return scenarioModel.Title;
            }
        }

        public string Year
        {
            get
            {
                return scenarioModel.Year;
            }
        }

        public int PosX
        {
            get
            {
                return scenarioModel.PosX;
            }
        }

        public int PosY
        {
            get
            {
                return scenarioModel.PosY;
            }
        }

        public bool CanTap
        {
            get
            {
                return canTap;
            }
            set
            {
                canTap = value;
            }
        }

        public bool IsLocked
        {
            get
            {
                return scenarioModel.IsLocked;
            }
        }

        public bool IsDisplayed
        {
            get
            {
                return isDisplayed;
            }
            set
            {
                isDisplayed = value;
            }
        }

        public bool IsCleared
        {
            get
            {
                return scenarioModel.IsCleared;
            }
        }

        public bool IsNew
        {
            get
            {
                return scenarioModel.IsNew;
            }
        }

        public bool IsSelected
        {
            get;
            private set;
        }

        /// <summary>
        /// Does nothing when the entry can't be tapped. Otherwise Select is raised even if the
        /// entry is already selected, so the world view model still hears a repeat tap.
        /// </summary>
        public void SelectScenario()
        {
            if (!CanTap)
            {
                return;
            }

            if (!IsSelected)
            {
                IsSelected = true;
            }
            Select(this);
        }

        /// <summary>
        /// Deselect is raised whether or not the entry was selected, so listeners reset on every
        /// call. CanTap is not checked here.
        /// </summary>
        public void DeselectScenario()
        {
            if (IsSelected)
            {
                IsSelected = false;
            }
            Deselect(this);
        }

        public void FocusScenario()
        {
            Focus(this);
        }

        public void FocusOutScenario()
        {
            FocusOut(this);
        }
    }
}
