/*
 * Selects, from a list of special-feature containers, the one built for a given event ID.
 */
using System.Collections.Generic;

namespace Landetix.Model.SpecialFeature
{
    /// <summary>
    /// Selector to select S.F. containers by EventID.
    /// </summary>
    public class EventSpecialFeatureSelector : ISpecialFeatureSelector
    {
        public EventSpecialFeatureSelector(int eventID)
        {
            this.EventID = eventID;
        }

        private int EventID
        {
        	get;
            set;
        }

		/// <summary>
		/// Returns the first EventSpecialFeatureContainerModel in list order whose EventID matches.
		/// Containers of other types are skipped, and null is returned when none matches.
		/// </summary>
		public ISpecialFeatureContainer SelectContainer(IList<ISpecialFeatureContainer> containers)
		{
			foreach( ISpecialFeatureContainer container in containers) {
				EventSpecialFeatureContainerModel eventSpecialFeatureContainerModel = container as EventSpecialFeatureContainerModel;
				if( eventSpecialFeatureContainerModel != null && eventSpecialFeatureContainerModel.EventID == EventID ) {
					return container;
				}
			}

			return null;
		}
    }
}
