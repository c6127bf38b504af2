using System;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// A dialog with a checkbox (such as "do not show this again"): Initialize ticks it or not, and
	/// when the dialog closes CloseDialogWithToggle tells whether it is ticked.
	/// </summary>
	public class CheckboxDialog : GameDialogBase
	{
		public event Action<bool> CloseDialogWithToggle = (bool isToggleOn) => { };

		/// <summary> The checkbox; found by Initialize. </summary>
		protected UIToggle ToggleButton { get; private set; }

		public void Initialize(bool isToggleOn)
		{
			ToggleButton = GetComponentInChildren<UIToggle>(true);
			if (ToggleButton != null)
			{
				ToggleButton.value = isToggleOn;
			}
		}

		protected override void OnClose()
		{
			CloseDialogWithToggle(ToggleButton != null && ToggleButton.value);
			base.OnClose();
		}
	}
}
