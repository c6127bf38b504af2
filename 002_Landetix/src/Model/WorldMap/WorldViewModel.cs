/*
 * Holds a world's regular scenario view models and keeps at most one of them selected. It
 * subscribes to each entry's Select and Deselect events, so a tap on a scenario calls
 * OnSelectScenario, which deselects the previous entry and raises this class's SelectScenario
 * event. The newest scenario is looked up once at construction by matching model references
 * against the WorldModel. The second constructor also picks up an entry that was already marked
 * selected and makes it tappable.
 */
using System;
using System.Collections.Generic;

using Landetix.Model.World;
using Landetix.Model.Scenario;

namespace Landetix.Model.WorldMap
{
    public class WorldViewModel
    {
        WorldModel worldModel;

        List<RegularScenarioViewModel> scenarioViewModels;

        RegularScenarioViewModel newestScenarioViewModel;

        RegularScenarioViewModel currentSelectedViewModel;

        bool isScearioSelected;

        public event Action<RegularScenarioViewModel> SelectScenario = a => { };

        public WorldViewModel(WorldModel worldModel, List<RegularScenarioViewModel> listViewModel)
        {
            this.worldModel = worldModel;
            this.scenarioViewModels = listViewModel;
            currentSelectedViewModel = null;
            // Matches by reference, so it gives null when no entry wraps the exact model instance
            // returned by GetNewestScenario, for example when that scenario has a time limit and
            // the builder skipped it.
            this.newestScenarioViewModel = listViewModel.Find(viewModel => viewModel.Model == worldModel.GetNewestScenario());
            scenarioViewModels.ForEach(viewModel =>
            {
                viewModel.Select += OnSelectScenario;
                viewModel.Deselect += OnDeselectScenario;

            });
        }

        /// <summary>
        /// If more than one entry is marked selected, the last one in list order becomes the
        /// current selection. All of them get CanTap set to true.
        /// </summary>
        public WorldViewModel(WorldModel worldModel, List<RegularScenarioViewModel> listViewModel, bool isSelected)
        {
            this.worldModel = worldModel;
            this.scenarioViewModels = listViewModel;
            this.newestScenarioViewModel = listViewModel.Find(viewModel => viewModel.Model == worldModel.GetNewestScenario());
            this.isScearioSelected = isSelected;
            currentSelectedViewModel = null;
            scenarioViewModels.ForEach(viewModel =>
            {
                viewModel.Select += OnSelectScenario;
                viewModel.Deselect += OnDeselectScenario;
                if (viewModel.IsSelected)
                {
                    currentSelectedViewModel = viewModel;
                    currentSelectedViewModel.CanTap = true;
                }
            });
        }

        public List<RegularScenarioViewModel> ScenarioViewModels
        {
            get
            {
                return scenarioViewModels;
            }
        }

        public uint WorldID
        {
            get
            {
                return worldModel.ID;
            }
        }

        public bool IsScenarioSelected
        {
            get
            {
                return isScearioSelected;
            }
        }

        public RegularScenarioViewModel CurrentSelectedModel
        {
            get
            {
                return currentSelectedViewModel;
            }
        }

        public RegularScenarioViewModel GetNewestScenario()
        {
            return newestScenarioViewModel;
        }

        /// <summary>
        /// Deselecting the previous entry raises its Deselect event, which calls DeselectScenario
        /// and clears the current selection. That is why the new entry is assigned and the flag set
        /// to true only afterwards; doing it the other way round would wipe out the new selection.
        /// </summary>
        private void OnSelectScenario(RegularScenarioViewModel selectedScenarioViewModel)
        {
            if (currentSelectedViewModel != selectedScenarioViewModel)
            {
                if (currentSelectedViewModel != null)
                {
                    currentSelectedViewModel.DeselectScenario();
                }
                currentSelectedViewModel = selectedScenarioViewModel;
            }
            isScearioSelected = true;
            SelectScenario(selectedScenarioViewModel);
        }

        private void OnDeselectScenario(RegularScenarioViewModel deselectScenarioViewModel)
        {
            DeselectScenario();
        }

        /// <summary>
        /// Clears only this object's state. The entry that was selected keeps its own IsSelected
        /// value.
        /// </summary>
        public void DeselectScenario()
        {
            isScearioSelected = false;
            currentSelectedViewModel = null;
        }

        public bool IsCleared()
        {
            return worldModel.IsCleared();
        }
    }
}
