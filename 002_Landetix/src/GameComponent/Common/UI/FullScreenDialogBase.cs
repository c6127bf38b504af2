using System;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// A dialog that covers the whole screen. Each time it opens, it first goes back to its
	/// initial state (RestoreInitialState), so a view reused after closing starts afresh.
	/// </summary>
	public class FullScreenDialogBase : GameDialogBase
	{
		protected override void PrepareOpen()
		{
			RestoreInitialState();
			base.PrepareOpen();
		}

		protected virtual void RestoreInitialState()
		{
		}
	}
}
