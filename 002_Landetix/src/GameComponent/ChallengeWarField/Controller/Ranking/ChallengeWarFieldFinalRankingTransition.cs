/*
 * Animates the final ranking panel in and out with a single clip and calls back when the motion
 * ends. Show plays "FinalRankingViewIn" forward after making the panel opaque. Hide plays the same
 * clip backward and makes the panel transparent once it finishes. Both wait on a counter that the
 * completion callback of PlayAnimation decrements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Ranking
{
	public class ChallengeWarFieldFinalRankingTransition : GameBehaviour
	{
		/// <summary>
		/// Holds the "FinalRankingViewIn" clip that Show plays forward and Hide plays backward.
		/// </summary>
		[SerializeField] private Animation finalRankingViewAnimation = null;
		[SerializeField] private Animation rankingViewAnimation = null;
		[SerializeField] private Animation rankingItemAnimation = null;

		public void Initialize()
		{
		}

		/// <summary>
		/// Starts the clip on this behaviour and invokes the callback after it stops playing.
		/// </summary>
		public void PlayAnimation (Animation animationName, string animationClipName, System.Action callback)
		{
			StartCoroutine (PlayAnimationRoutine (animationName, animationClipName, callback));
		}

		private IEnumerator PlayAnimationRoutine (Animation animationName, string animationClipName, System.Action callback)
		{
			animationName.Play (animationClipName);
			// Polled every frame; disabling the Animation component also ends the wait, so callers
			// are never left waiting on a stopped component.
			while(animationName.enabled && animationName.IsPlaying(animationClipName))
				yield return null;

			if(callback != null) callback();

			yield break;
		}

		public void Show (System.Action callback)
		{
			StartCoroutine (ShowRoutine (callback));
		}

		private IEnumerator ShowRoutine (System.Action callback)
		{
			// Opaque before the entry clip starts, so the panel is visible during its motion.
			GetComponent<AnimatedAlpha>().alpha = 1f;

			// Counts the one pending clip; reaching 0 in the callback releases the loop below,
			// which is skipped if the callback ran synchronously.
			int waitCount = 0;

			++waitCount;
			string clipName = "FinalRankingViewIn";
			AnimationState finalRankingViewAnimState = finalRankingViewAnimation[clipName];
			finalRankingViewAnimState.normalizedTime = 0f;
			finalRankingViewAnimState.speed = 1;

			PlayAnimation (finalRankingViewAnimation, clipName, () =>
			{
				waitCount--;
			});
				

			while (waitCount > 0)
			{
				yield return null;
			}

			if (callback != null) callback ();
		}

		public void Hide (System.Action callback)
		{
			StartCoroutine (HideRoutine (callback));
		}

		private IEnumerator HideRoutine (System.Action callback)
		{
			int waitCount = 0;

			++waitCount;
			string clipName = "FinalRankingViewIn";
			AnimationState finalRankingViewAnimState = finalRankingViewAnimation[clipName];
			// Starting at the last frame with speed -1 replays the entry clip in reverse.
			finalRankingViewAnimState.normalizedTime = 1f;
			finalRankingViewAnimState.speed = -1;

			PlayAnimation (finalRankingViewAnimation, clipName, () =>
			{
				waitCount--;
			});

			while (waitCount > 0)
			{
				yield return null;
			}

			// Transparency is applied only after the reverse clip completes.
			GetComponent<AnimatedAlpha>().alpha = 0f;

			if (callback != null) callback ();
		}


	}
}
