/*
 * Plays the helper-appearance cut-in clip with its sound, waiting frame by frame until the
 * Animation stops, then hides the object and calls the optional callback. If no Animation is
 * found, it calls back immediately and hides the object.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// バトルの途中にヘルパー登場演出
	/// </summary>
	public class BattleHelperAppearanceCutIn : GameBehaviour
	{
		// @see Resources/battle/BattleCutscene/Prefab/BattleCutScene_HelperAppearanceCutIn
		public readonly float AnimationLength = 1.3f;

		[SerializeField]
		private Animation __cachedAnimation;

		/// <summary>
		/// Fills the serialized field from this GameObject on first use when it is empty.
		/// </summary>
		Animation cachedAnimation {
			get {
				if (this.__cachedAnimation == null) {
					this.__cachedAnimation = gameObject.GetComponent<Animation>();
				}
				return this.__cachedAnimation;
			}
		}

		public void Play(Action finishCallback = null)
		{
			if (this.cachedAnimation == null)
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
			// SE再生
			BattleSoundUtil.PlayHelperAppearanceCutin(0.0f);

			this.cachedAnimation.Play();
			while (this.cachedAnimation.isPlaying)
			{
				yield return null;
			}
			// The object is hidden before the callback runs, so the callback sees it inactive.
			gameObject.SetActive(false);
			if (finishCallback != null)
			{
				finishCallback();
			}
		}
	}
}
