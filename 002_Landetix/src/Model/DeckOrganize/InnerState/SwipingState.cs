/*
 * Returns a fixed discard list of three type codes and an empty ignore list. Both are static
 * arrays shared by every instance, so callers must not modify them.
 */
namespace Landetix.Model.DeckOrganize.InnerState
{
	public class SwipingState : InnerStateBase
	{
		private static readonly uint[] ignoreTypes = new uint[0];

		private static readonly uint[] discardTypes = new uint[3]
		{
			3u,
			0u,
			2u
		};

		public override uint[] GetTypesToDiscard()
		{
			return discardTypes;
		}

		public override uint[] GetTypesToIgnore()
		{
			return ignoreTypes;
		}
	}
}
