/*
 * Shows a looping highlight: Play activates this object and plays the named clip, and Stop halts
 * it and deactivates.
 */
using UnityEngine;
using Landetix.GameComponent;

namespace Landetix.GameComponent.Hud {
	public class ButtonLight : GameBehaviour {
		[SerializeField] string lightAnimationName;

		public void Play() {
			// Activated first so the Animation can play.
			gameObject.SetActive(true);
			this.GetComponent<Animation>().Stop();
			this.GetComponent<Animation>().clip = this.GetComponent<Animation>().GetClip(lightAnimationName);
			this.GetComponent<Animation>().Play();
		}

		public void Stop() {
			this.GetComponent<Animation>().Stop();
			gameObject.SetActive(false);
		}
	}
}
