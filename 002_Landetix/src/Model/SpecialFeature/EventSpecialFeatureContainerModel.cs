/*
 * Special-feature container tagged with the event ID it was built for. EventSpecialFeatureSelector
 * matches against that ID, and the feature list itself is held by the base class.
 */
using System.Collections.Generic;

namespace Landetix.Model.SpecialFeature
{
    /// <summary>
    /// EventID-based implementaion of ISpecialFeatureContainer
    /// </summary>
    public class EventSpecialFeatureContainerModel : AbstractSpecialFeatureContainerModelBase
    {
        public EventSpecialFeatureContainerModel(int eventID, IList<ISpecialFeature> specialFeatures) : base(specialFeatures)
        {
            this.EventID = eventID;
        }

		public int EventID
        {
            get;
            private set;
        }
    }
}
