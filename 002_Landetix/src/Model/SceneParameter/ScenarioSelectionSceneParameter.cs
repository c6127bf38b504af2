/*
 * Tells the scenario selection scene what was chosen: a war field ID or a scenario ID, with the
 * unchosen one left null. It also carries the entrance resource, which defaults to Stamina.
 * SelectedType records which of the two IDs is meaningful.
 */
using Landetix.Model.WarField;
using System;

namespace Landetix.Model.SceneParameter
{
    public class ScenarioSelectionSceneParameter : SceneParameterBase
    {
        /// <summary>
        /// Always selects by war field, so ScenarioID stays null.
        /// </summary>
        public ScenarioSelectionSceneParameter(UInt32? warFieldID = null, WarFieldEntranceResource warFieldEntranceResource = WarFieldEntranceResource.Stamina)
        {
            WarFieldID = warFieldID;
            WarFieldEntranceResource = warFieldEntranceResource;
            this.selectedType = SelectedType.WarField;
        }
        
        public ScenarioSelectionSceneParameter(SelectedType selectedType, UInt32? id = null, WarFieldEntranceResource warFieldEntranceResource = WarFieldEntranceResource.Stamina)
        {
            this.selectedType = selectedType;
            // Scenario fills ScenarioID and WarField fills WarFieldID, and the other is set to
            // null. Any other value throws NotSupportedException before the entrance resource is
            // stored.
            switch (selectedType)
            {
                case SelectedType.Scenario:
                    ScenarioID = id;
                    WarFieldID = null;

                    break;
                case SelectedType.WarField:
                    ScenarioID = null;
                    WarFieldID = id;

                    break;
                default:
                    throw new NotSupportedException("no type for:" + selectedType);
            }
            
            WarFieldEntranceResource = warFieldEntranceResource;
        }

        public UInt32? WarFieldID { get; private set; }
        public UInt32? ScenarioID { get; private set; }

        public WarFieldEntranceResource WarFieldEntranceResource { get; private set; }

        private SelectedType selectedType;

        public SelectedType SelectedType
        {
            get
            {
                return this.selectedType;
            }
        }
    }
}
