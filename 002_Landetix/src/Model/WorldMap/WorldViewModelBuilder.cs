/*
 * Builds a WorldViewModel from a world ID by turning each scenario in the world's list into a
 * RegularScenarioViewModel. Scenarios with a time limitation are left out of every result, since
 * those are shown by the limited-scenario views.
 */
using System.Collections.Generic;

using Landetix.Model.Scenario;
using Landetix.Model.World;

namespace Landetix.Model.WorldMap
{
    public class WorldViewModelBuilder
    {
        WorldModelBuilder worldModelBuilder;

        public WorldViewModelBuilder(WorldModelBuilder worldModelBuilder, ScenarioListModelBuilder scenarioListModelBuilder)
        {
            this.worldModelBuilder = worldModelBuilder;
        }

        public WorldViewModel BuildByWorldIDWithUnlocked(uint worldID)
        {
            var worldModel = worldModelBuilder.BuildByWorldID(worldID);
            return BuildByWorldModel(worldModel);
        }

        public WorldViewModel BuildByWorldIDWithUnlockedAndSelected(uint worldID, uint scenarioID)
        {
            var worldModel = worldModelBuilder.BuildByWorldID(worldID);
            return BuildByWorldModelWithSelected(worldModel, scenarioID);
        }


        private WorldViewModel BuildByWorldModel(WorldModel worldModel)
        {
            List<RegularScenarioViewModel> listViewModel = new List<RegularScenarioViewModel>();
            worldModel.ScenarioListModel.ForEach(model =>
            {
                if (!model.HasTimeLimitation())
                {
                    var viewModel = new RegularScenarioViewModel(model);
                    listViewModel.Add(viewModel);
                }
            });

            return new WorldViewModel(worldModel, listViewModel);
        }

        /// <summary>
        /// A selected ID that matches no scenario, or only a time-limited one, still gives a world
        /// view model marked as selected but with no current selection.
        /// </summary>
        private WorldViewModel BuildByWorldModelWithSelected(WorldModel worldModel, uint selectedScenarioID)
        {
            List<RegularScenarioViewModel> listViewModel = new List<RegularScenarioViewModel>();
            worldModel.ScenarioListModel.ForEach(model =>
            {
                // Worked out before the time-limit filter, but it only matters for the scenarios
                // that get through it.
                bool isSelected = model.ID == selectedScenarioID;
                if (!model.HasTimeLimitation())
                {
                    var viewModel = new RegularScenarioViewModel(model, isSelected);
                    listViewModel.Add(viewModel);
                }
            });

            return new WorldViewModel(worldModel, listViewModel, true);
        }
    }
}
