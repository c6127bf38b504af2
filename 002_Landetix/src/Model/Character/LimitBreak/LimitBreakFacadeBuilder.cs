/*
 * Creates a fresh LimitBreakFacade with no base character and no materials.
 */
namespace Landetix.Model.Character.LimitBreak
{
	public class LimitBreakFacadeBuilder
	{
		public LimitBreakFacade BuildDefault()
		{
			return new LimitBreakFacade();
		}
	}
}
