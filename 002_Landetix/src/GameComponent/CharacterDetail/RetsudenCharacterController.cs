/*
 * In gacha mode, cross-fades a bust-up character image against a full-body image and a serif
 * object: a value of 0 shows only the bust-up, and 1 shows the full body and the serif. IsShrinked
 * snaps to either end. SwitchLayout plays Expand or Shrink and copies this object's
 * ValueController value into the three alphas each frame. Outside gacha mode the setter only
 * stores the flag and SwitchLayout does nothing.
 */
using UnityEngine;
using System.Collections;


namespace Landetix.GameComponent.CharacterDetail
{
	public class RetsudenCharacterController : GameBehaviour
	{
		[SerializeField]
		GameObject bustupCharacterObject;
		[SerializeField]
		GameObject fullbodyCharacterObject;
		[SerializeField]
		GameObject serifObject;

		[SerializeField]
		bool isGacha = true;
		bool isShrinked = true;
		

		public bool IsShrinked {
			get {
				return isShrinked;
			}
			set {
				isShrinked = value;
				if (isGacha) {
					var valueController = GetComponent<ValueController> ();
					var c = bustupCharacterObject.GetComponent<AnimatedAlpha> ();
					var f = fullbodyCharacterObject.GetComponent<AnimatedAlpha> ();
					var serfAlpha = serifObject.GetComponent<AnimatedAlpha> ();

					if (isShrinked) {
						valueController.value = 0.0f;
						
						c.alpha = 1.0f;
						f.alpha = 0.0f;
						serfAlpha.alpha = 0.0f;
					} else {
						valueController.value = 1.0f;
						
						c.alpha = 0.0f;
						f.alpha = 1.0f;
						serfAlpha.alpha = 1.0f;
					}
				}
			}
		}
		

		public void SwitchLayout ()
		{
			if (isGacha) {
				StartCoroutine (SwitchLayoutAnimation ());
			}
		}

		/// <summary>
		/// This method has no yield, so it is not an iterator: it picks the direction at once, when
		/// SwitchLayout calls it, and StartCoroutine receives the chosen iterator.
		/// </summary>
		IEnumerator SwitchLayoutAnimation ()
		{
			if (isShrinked) {
				return ExpandAnimation ();
			} else {
				return ShrinkAnimation ();
			}
		}

		IEnumerator ExpandAnimation ()
		{
			var valueController = GetComponent<ValueController> ();
			
			var bustupAlpha = bustupCharacterObject.GetComponent<AnimatedAlpha> ();
			var fullbodyAlpha = fullbodyCharacterObject.GetComponent<AnimatedAlpha> ();
			var serfAlpha = serifObject.GetComponent<AnimatedAlpha> ();

			Animation anim = GetComponent<Animation> ();
			anim.Play ("Expand");
			
			float value = 0.0f;
			while (anim.isPlaying) {
				// Clamp01 keeps every alpha within 0 to 1 even if the value overshoots; a value of
				// 0.3 gives bust-up 0.7 and full body and serif 0.3.
				value = Mathf.Clamp01(valueController.value);
				
				bustupAlpha.alpha = 1 - value;
				fullbodyAlpha.alpha = value;
				serfAlpha.alpha = value;
				yield return null;
			}
			// The loop exits without writing the clip's final value, so that value is applied once
			// more here.
			value = Mathf.Clamp01(valueController.value);
			bustupAlpha.alpha = 1 - value;
			fullbodyAlpha.alpha = value;
			serfAlpha.alpha = value;

			isShrinked = false;
		}

		IEnumerator ShrinkAnimation ()
		{
			var valueController = GetComponent<ValueController> ();
			var bustupAlpha = bustupCharacterObject.GetComponent<AnimatedAlpha> ();
			var fullbodyAlpha = fullbodyCharacterObject.GetComponent<AnimatedAlpha> ();
			var serfAlpha = serifObject.GetComponent<AnimatedAlpha> ();

			Animation anim = GetComponent<Animation> ();
			anim.Play ("Shrink");
			
			float value = 0.0f;
			while (anim.isPlaying) {
				value = Mathf.Clamp01(valueController.value);
				
				bustupAlpha.alpha = 1 - value;
				fullbodyAlpha.alpha = value;
				serfAlpha.alpha = value;
				yield return null;
			}
			value = Mathf.Clamp01(valueController.value);
			bustupAlpha.alpha = 1 - value;
			fullbodyAlpha.alpha = value;
			serfAlpha.alpha = value;	

			isShrinked = true;
		}

	}
}
