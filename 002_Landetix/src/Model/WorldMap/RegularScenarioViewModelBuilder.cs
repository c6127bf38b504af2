/*
 * Builds a RegularScenarioViewModel from a war field ID. It first builds the war field model to
 * read its ScenarioID, then builds that scenario's model.
 */
using Landetix.Model.Scenario;

using Landetix.Model.WarField;
using Landetix.Model.World;

namespace Landetix.Model.WorldMap
{
    public class RegularScenarioViewModelBuilder
    {
        ScenarioModelBuilder scenarioModelBuilder;

        WarFieldModelBuilder warFieldModelBuilder;

        public RegularScenarioViewModelBuilder()
        {
            this.scenarioModelBuilder = new ScenarioModelBuilder();
            this.warFieldModelBuilder = new WarFieldModelBuilder();
        }

        /// <summary>
        /// The view model comes back unselected and not tappable, because it uses the one-argument
        /// constructor.
        /// </summary>
        public RegularScenarioViewModel BuildByWarFieldID(uint warFieldID)
        {
            WarFieldModel warFieldModel = warFieldModelBuilder.BuildByWarFieldID(warFieldID);
            ScenarioModel scenarioModel = scenarioModelBuilder.BuildByScenarioID(warFieldModel.ScenarioID);
            return new RegularScenarioViewModel(scenarioModel);
        }
    }
}
