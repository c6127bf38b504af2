using System;
using UnityEngine;

namespace Landetix.GameComponent
{
	/// <summary>
	/// A button of the war field screens. Initialize hooks the UIButton of its object, and shows or
	/// hides the button; a tap raises Click, a press held for LongTapSeconds raises LongTap instead.
	/// </summary>
	public class ButtonController : GameBehaviour
	{
		public const float LongTapSeconds = 0.5f;

		public event Action Click = () => {};
		public event Action LongTap = () => {};

		private UIButton uiButton;
		private float pressedTime = -1f;
		private bool longTapped;

		public bool Visible {
			get { return gameObject.activeSelf; }
			set { gameObject.SetActive(value); }
		}

		public bool Enabled {
			get { return uiButton == null || uiButton.isEnabled; }
			set {
				if (uiButton != null) {
					uiButton.isEnabled = value;
				}
			}
		}

		public void Initialize(bool visible) {
			uiButton = GetComponent<UIButton>();
			if (uiButton != null) {
				EventDelegate.Add(uiButton.onClick, OnClickButton);
			}
			Visible = visible;
		}

		public void Show(Action callback = null) {
			Visible = true;
			if (callback != null) {
				callback();
			}
		}

		public void Hide(Action callback = null) {
			Visible = false;
			if (callback != null) {
				callback();
			}
		}

		private void OnPress(bool isPressed) {
			pressedTime = isPressed && Enabled ? Time.time : -1f;
			if (isPressed) {
				longTapped = false;
			}
		}

		private void Update() {
			if (pressedTime >= 0f && Time.time - pressedTime >= LongTapSeconds) {
				pressedTime = -1f;
				longTapped = true;
				LongTap();
			}
		}

		private void OnClickButton() {
			// The release that ends a long tap is not a click.
			if (longTapped) {
				longTapped = false;
				return;
			}
			if (Enabled) {
				Click();
			}
		}
	}
}
