using System;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// One button of a dialog: a click hands the button's id to the dialog's handler.
	/// </summary>
	public class DialogButton : GameBehaviour
	{
		public int buttonId;

		public Action<int> onClickHandler;

		private void OnClick()
		{
			if (onClickHandler != null)
			{
				onClickHandler(buttonId);
			}
		}
	}
}
