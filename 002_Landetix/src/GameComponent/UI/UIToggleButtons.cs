/*
 * Enables a set of buttons while the attached UIToggle is checked and disables them otherwise, by
 * switching each button's BoxCollider and UIButton state.
 */
using Landetix;
using UnityEngine;

namespace Landetix.GameComponent.UI {
	[RequireComponent (typeof(UIToggle))]
	public class UIToggleButtons : GameBehaviour {
		#region fields
		
		private UIToggle toggle;
		
		[SerializeField]
		private GameObject[] buttons;
		#endregion
		
		#region methods
		
		private void SetButtonsEnabled (bool enabled)
		{
			foreach (var button in buttons) {
				var collider = button.GetComponent<BoxCollider> ();
				collider.enabled = enabled;
				var uibutton = button.GetComponent<UIButton> ();
				uibutton.state = enabled ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled;
			}
		}
		
		public void Toggle ()
		{
			SetButtonsEnabled (toggle.value);
		}
		
		private void Awake ()
		{
			toggle = this.GetComponent<UIToggle> ();
			// Registering in Awake and applying the current value at once keeps the buttons in
			// step from the start.
			EventDelegate.Add (toggle.onChange, Toggle);
			SetButtonsEnabled (toggle.value);
		}
		
		#endregion
	}
}
