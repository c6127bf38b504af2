/*
 * Keeps an on/off value for a button and shows an extra sprite while it is on. It raises
 * ValueChanged on every set and Clicked on every click.
 */
using System;
using Landetix;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI {
	public class UIToggleAdditiveButtonController : GameBehaviour {
		public event Action Clicked = () => {};
		public event Action<bool> ValueChanged = state => {};
		
		[SerializeField]
		private UISprite additiveButtonSprite;
		
		private bool isToggleEnabled = true;
		
		private bool on;
		
		public bool On {
			get {
				return on;
			}
			set {
				SetValue (value);
			}
		}
		
		public bool IsToggleEnabled {
			get {
				return isToggleEnabled;
			}
			set {
				isToggleEnabled = value;
				if (!isToggleEnabled) {
					UpdateButtonSprite ();
				}
			}
		}
		
		public void Initialize (bool isOn)
		{
			SetValue (isOn);
			UpdateButtonSprite ();
		}
		
		/// <summary>
		/// Clicks are still reported when toggling is disabled; only the value stays unchanged.
		/// </summary>
		public void OnClick ()
		{
			if (isToggleEnabled) {
				SetValue (!on);
			}
			Clicked ();
		}
		
		private void SetValue (bool isOn)
		{
			on = isOn;
			UpdateButtonSprite ();
			ValueChanged (on);
		}
		
		private void UpdateButtonSprite ()
		{
			// The sprite is shown or hidden only if some UIButton here targets this object itself;
			// otherwise it is left alone.
			var uiButtonComponents = gameObject.GetComponents<UIButton> ();
			foreach (var uiButtonComponent in uiButtonComponents) {
				if (uiButtonComponent.tweenTarget != gameObject) {
					continue;
				}
				additiveButtonSprite.gameObject.SetActive (on);
			}
		}
	}
}
