/*
 * A slide switch made of a background, a text label and a knob sprite, toggled by a click or the
 * On property. A change swaps the background and text sprite names and slides the text and knob by
 * relative offsets, so the layout assumes the prefab starts in the off position. Start fits a box
 * collider to the background so the whole switch is clickable.
 */
using Landetix;
using TeldaRel;
using UnityEngine;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.Common.UI {
	[ExecuteInEditMode]
	public class UIToggleSwitch : GameBehaviour {
		private enum SpriteName
		{
			SwitchOn,
			OnText,
			SwitchOff,
			OffText

		}
		public event System.Action Clicked = () => { };
		
		[SerializeField]
		private UISprite currentBgSprite;
		
		[SerializeField]
		private UISprite currentTextSprite;
		
		[SerializeField]
		private UISprite toggleSprite;
		
		[SerializeField]
		private string defaultOnSpriteName = SpriteName.SwitchOn.ToString ();
		
		[SerializeField]
		private string defaultOffSpriteName = SpriteName.SwitchOff.ToString ();
		
		[SerializeField]
		private string defaultTextOnSpriteName = SpriteName.OnText.ToString ();
		
		[SerializeField]
		private string defaultTextOffSpriteName = SpriteName.OffText.ToString ();
		
		private bool isToggleEnabled = true;

		private const float TEXT_OFFSET = 0.1f;
		private const float TOGGLE_OFFSET = 0.4f;
		
		[SerializeField]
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
		public GameObject eventReceiver;

		void Start()
		{
			var collider = gameObject.GetComponent<BoxCollider>();
			if(collider == null) {
				collider = gameObject.AddComponent<BoxCollider>();
			}
			var size = (Vector3)currentBgSprite.localSize;
			// The background's world position is converted into this object's local space, so the
			// collider sits over the background even when it is offset.
			var center = gameObject.transform.InverseTransformPoint(currentBgSprite.transform.position);
			collider.size = size;
			collider.center = new Vector3( center.x, center.y, 0.0f );
		}

		
		/// <summary>
		/// Sets the state without SetValue's unchanged check and shifts sprites only when on. It is
		/// therefore meant to be called once, on a switch still in its off layout.
		/// </summary>
		public void Initialize (bool isOn)
		{
			on = isOn;
			currentBgSprite.spriteName = GetBgSpriteName (isOn);
			currentTextSprite.spriteName = GetTextSpriteName (isOn);
			
			if (isOn) {
				currentTextSprite.transform.localPosition += Vector3.left * currentTextSprite.width * 0.8f;
				toggleSprite.transform.localPosition += Vector3.right * ( currentBgSprite.width - toggleSprite.width );
			}
		}
		
		public void OnClick ()
		{
			var result = !on;
			if(result)
			{
				// Plays the "Okay" cue when switching on and the "Cancel" cue when switching off.
				DeALAudio.Instance.Play( "CommonUISE" , "Okay" );
			}
			else
			{
				DeALAudio.Instance.Play( "CommonUISE" , "Cancel" );
			}
			SetValue (result);
			Clicked ();
		}
		
		private void SetValue (bool isOn)
		{
			// The early return matters because the shifts below add to the current positions;
			// applying the same state twice would slide everything twice.
			if(on == isOn) return;
			
			on = isOn;
			SetBgSprite(isOn);
			SetTextSprite(isOn); 
			SetToggle(isOn);
		}
		
		private void SetBgSprite (bool isOn)
		{
			currentBgSprite.spriteName = GetBgSpriteName (isOn);
		}
		
		private void SetTextSprite (bool isOn)
		{
			currentTextSprite.spriteName = GetTextSpriteName (isOn);
			
			if (isOn) {
				currentTextSprite.transform.localPosition += Vector3.left * currentTextSprite.width * 0.8f;
			} else {
				currentTextSprite.transform.localPosition += Vector3.right * currentTextSprite.width * 0.8f;
			}  	
		}
		
		private void SetToggle (bool isOn)
		{
			if (isOn) {
				// The knob travels the background width minus its own width. With a 120-wide
				// background and a 40-wide knob, it moves 80 right when on and 80 left when off.
				toggleSprite.transform.localPosition += Vector3.right * ( currentBgSprite.width - toggleSprite.width );
			} else {
				toggleSprite.transform.localPosition += Vector3.left * ( currentBgSprite.width - toggleSprite.width );
			}  
		}
		
		private void SetToggleEnabled (bool isEnabled)
		{
			gameObject.GetComponent<Collider> ().enabled = isEnabled;
			isToggleEnabled = isEnabled;
		}
		
		private string GetBgSpriteName (bool isOn)
		{
			if (isOn) {
				return defaultOnSpriteName;
			}
			return defaultOffSpriteName;
		}
		
		private string GetTextSpriteName (bool isOn)
		{
			if (isOn) {
				return defaultTextOnSpriteName;
			}
			return defaultTextOffSpriteName;
		}
	}
}
