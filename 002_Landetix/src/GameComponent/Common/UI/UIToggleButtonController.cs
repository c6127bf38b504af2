/*
 * A two-state button that swaps its sprite between a default name and a focused name, and can be
 * disabled as a whole. Every click, Initialize call or set of On writes the sprite directly and
 * into the NGUI button's normal and hover sprites. It then raises ValueChanged, even if the value
 * did not change.
 */
using Landetix;
using System;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI {
	public class UIToggleButtonController : GameBehaviour {
		public event Action Clicked = () => {
		};
		
		public event Action<bool> ValueChanged = state => {
		};
		
		[SerializeField]
		private UILabel buttonLabel;
		
		[SerializeField]
		private UISprite buttonSprite;
		
		[SerializeField]
		private string defaultSpriteName = SpriteName.Button.ToString ();
		
		[SerializeField]
		private string focusedSpriteName = SpriteName.ButtonFocused.ToString ();
		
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
		
		public bool ToggleEnabled {
			get {
				return isToggleEnabled;
			}
			set {
				SetToggleEnabled (value);
			}
		}
		
		public void Initialize (string label, bool isOn)
		{
			SetValue (isOn);
			UpdateButtonSprite ();
			SetLabel (label);
		}
		
		/// <summary>
		/// Flips the value regardless of ToggleEnabled; disabling works instead by turning off the
		/// collider, so clicks stop reaching the button.
		/// </summary>
		public void OnClick ()
		{
			SetValue (!on);
			Clicked ();
		}
		
		private void SetValue (bool isOn)
		{
			on = isOn;
			buttonSprite.spriteName = GetSpriteName ();
			UpdateButtonSprite ();
			ValueChanged (on);
		}
		
		private void SetToggleEnabled (bool isEnabled)
		{
			// Requires a Collider on this object. Only UIButtons whose tween target is this object
			// are switched to Normal or Disabled.
			gameObject.GetComponent<Collider> ().enabled = isEnabled;
			var uiButtonComponents = gameObject.GetComponents<UIButton> ();
			
			foreach (var uiButtonComponent in uiButtonComponents) {
				if (uiButtonComponent.tweenTarget != gameObject) {
					continue;
				}
				
				if (isEnabled) {
					uiButtonComponent.SetState (UIButtonColor.State.Normal, false);
				} else {
					uiButtonComponent.SetState (UIButtonColor.State.Disabled, false);
				}
				
			}
			isToggleEnabled = isEnabled;
		}
		
		private void SetLabel (string label)
		{
			if (buttonLabel != null) {
				buttonLabel.text = label;
			}
		}
		
		private void UpdateButtonSprite ()
		{
			var uiButtonComponents = gameObject.GetComponents<UIButton> ();
			foreach (var uiButtonComponent in uiButtonComponents) {
				if (uiButtonComponent.tweenTarget != gameObject) {
					continue;
				}
				// Writing both states keeps the button from reverting to the old sprite on hover
				// or when the pointer leaves.
				uiButtonComponent.normalSprite = GetSpriteName ();
				uiButtonComponent.hoverSprite = GetSpriteName ();
			}
		}
		
		private string GetSpriteName ()
		{
			if (on) {
				return focusedSpriteName;
			}
			return defaultSpriteName;
		}
		
		private enum SpriteName {
			Button,
			
			ButtonFocused
		}
	}
}
