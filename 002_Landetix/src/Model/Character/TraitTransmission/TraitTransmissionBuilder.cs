/*
 * Creates a TraitTransmissionModel that resolves trait IDs through
 * TraitModelBuilder.BuildTraitByTraitID.
 */
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Character.TraitTransmission
{
	public class TraitTransmissionBuilder
	{
		public TraitTransmissionBuilder ()
		{
		}

		public TraitTransmissionModel BuildDefault ()
		{
			return new TraitTransmissionModel (TraitModelBuilder.BuildTraitByTraitID);
		}
	}
}
