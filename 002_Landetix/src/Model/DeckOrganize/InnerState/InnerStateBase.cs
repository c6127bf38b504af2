/*
 * Base for the input states; each one supplies arrays of type codes to discard and to ignore.
 */
using Landetix.Library.UserAction;

namespace Landetix.Model.DeckOrganize.InnerState
{
	public abstract class InnerStateBase : IUserInteractive
	{
		public abstract uint[] GetTypesToDiscard();

		public abstract uint[] GetTypesToIgnore();
	}
}
