/*
 * Builds the default TraitInheritanceModel and wraps it in a new TraitInheritanceFacade.
 */
namespace Landetix.Model.Character.TraitInheritance
{
	public class TraitInheritanceFacadeBuilder
	{
		public TraitInheritanceFacadeBuilder()
		{
		}

		public TraitInheritanceFacade BuildDefault()
		{
			var model = new TraitInheritanceBuilder().BuildDefault();

			return new TraitInheritanceFacade(model);
		}
	}
}
