/*
 * Creates a TraitInheritanceModel wired to TraitBookBuilder.BuildByID for books and
 * TraitModelBuilder.BuildTraitByTraitID for traits.
 */
namespace Landetix.Model.Character.TraitInheritance
{
	public class TraitInheritanceBuilder
	{
		public TraitInheritanceBuilder()
		{
		}

		public TraitInheritanceModel BuildDefault()
		{
			return new TraitInheritanceModel(new Trait.TraitBookBuilder().BuildByID, Trait.TraitModelBuilder.BuildTraitByTraitID);
		}
	}
}
