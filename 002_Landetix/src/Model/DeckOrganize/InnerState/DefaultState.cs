/*
 * Input state that returns null for both the discard list and the ignore list.
 */
namespace Landetix.Model.DeckOrganize.InnerState
{
	public class DefaultState : InnerStateBase
	{
		public override uint[] GetTypesToDiscard()
		{
			return null;
		}

		public override uint[] GetTypesToIgnore()
		{
			return null;
		}
	}
}
