/*
 * Plays named fade and gacha clips on this object's Animation and runs an optional callback once a
 * clip ends. The Immediately methods instead set full scale and the final alpha at once.
 * Initialize fetches the Animation so that clips can be played before Start has run.
 */
using System;
using UnityEngine;
using System.Collections;


namespace Landetix.GameComponent.CharacterDetail
{
	public class PanelSwitchController : GameBehaviour
	{
		Animation anim;


		void Start ()
		{
			anim = GetComponent<Animation> ();
		}
	

		void Update ()
		{
	
		}



		public void Initialize ()
		{
			anim = GetComponent<Animation> ();
			
		}


		public void ShowGacha (int nScene = 0)
		{
			// 0 selects the PanelGachaA clip; any other value, negative ones included, selects
			// PanelGachaB.
			if (nScene == 0) {
				ShowGachaA ();
			} else {
				ShowGachaB ();
			}
		}


		public void ShowGachaA (Action callback = null)
		{
			StartCoroutine (OnFadeIter ("PanelGachaA", callback));
		}
		
		public void ShowGachaB (Action callback = null)
		{
			StartCoroutine (OnFadeIter ("PanelGachaB", callback));
		}

		public void OnFadein (Action callback = null)
		{
			StartCoroutine (OnFadeIter ("Fadein", callback));
		}
		

		public void OnFadeout ()
		{
			StartCoroutine (OnFadeIter ("Fadeout"));
		}
		

		public void OnFadeinImmediately ()
		{
			transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
			GetComponent<AnimatedAlpha> ().alpha = 1.0f;
		}


		public void OnFadeoutImmediately ()
		{
			transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
			GetComponent<AnimatedAlpha> ().alpha = 0.0f;
		}


		/// <summary>
		/// isPlaying is checked once per frame, so the callback runs on the first frame the clip is
		/// found stopped.
		/// </summary>
		IEnumerator OnFadeIter (string animname, Action callback = null)
		{
			anim.Play (animname);
			while (anim.isPlaying) {
				yield return 0;
			}

			if (callback != null) {
				callback ();
			}
			
			yield return 0;
		}
			
	}
}
