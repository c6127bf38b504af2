/*
 * Plays the first-tutorial cut-in clip once with a sound effect, then hides the object and invokes
 * the optional callback. If no Animation can be found, the callback runs at once and the object is
 * hidden without playing anything.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	[RequireComponent(typeof(UIRoot))]
	[RequireComponent(typeof(Animation))]
	public class BattleFirstTutorialCutin : GameBehaviour
	{
		// @see Resources/battle/BattleTutorial/BattleTutorialCutin
		private const float AnimationLength = 1.667f;

		[SerializeField]
		private Animation animCtrlCache;
		/// <summary>
		/// Falls back to GetComponent when the serialized reference is empty, and keeps the result
		/// for later calls.
		/// </summary>
		private Animation animCtrl {
			get {
				if (this.animCtrlCache == null) {
					this.animCtrlCache = gameObject.GetComponent<Animation>();
				}
				return this.animCtrlCache;
			}
		}

		public float GetAnimationLength()
		{
			// Returns the fixed constant rather than a length measured from the clip, so it has to
			// be kept in step with the animation asset.
			return AnimationLength;
		}

		public void Play(Action finishCallback = null)
		{
			if (this.animCtrl == null)
			{
				if (finishCallback != null)
				{
					finishCallback();
				}
				gameObject.SetActive(false);
			}
			else
			{
				gameObject.SetActive(true);
				StartCoroutine(this.PlaySub(finishCallback));
			}
		}

		IEnumerator PlaySub(Action finishCallback = null)
		{
			BattleSoundUtil.PlaySE("BattleUISE", "BattleWin");
			this.animCtrl.Play();
			while (this.animCtrl.isPlaying)
			{
				yield return null;
			}
			// The object is deactivated before the callback runs, so the callback is free to
			// reactivate it.
			gameObject.SetActive(false);
			if (finishCallback != null)
			{
				finishCallback();
			}
		}
	}
}
