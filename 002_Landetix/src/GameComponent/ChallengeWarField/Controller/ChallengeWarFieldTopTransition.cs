/*
 * Plays the top view's entry, exit and fixed-content clips on one Animation component and reports
 * completion through callbacks. Each public method starts a coroutine that sets the clip's start
 * point and direction, plays it through PlayAnimation, and waits on a counter until playback ends.
 * Show and Hide use one clip in opposite directions. ShowContent and HideContent do the same with
 * a second clip. Show, Hide and ShowFixedContent also set the AnimatedAlpha on this object, so the
 * view is visible only between an entry and a completed hide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.ChallengeWarField.Controller
{
	public class ChallengeWarFieldTopTransition : GameBehaviour
	{
		/// <summary>
		/// Holds every clip these routines play, looked up by name; each routine overwrites the
		/// clip's normalizedTime and speed before playing, so the last call decides direction.
		/// </summary>
		[SerializeField] private Animation topViewAnimation = null;

		public void Initialize()
		{
		}

		/// <summary>
		/// Runs the clip as a coroutine on this behaviour and invokes the callback once the clip
		/// stops playing.
		/// </summary>
		public void PlayAnimation (Animation animationName, string animationClipName, System.Action callback)
		{
			StartCoroutine (PlayAnimationRoutine (animationName, animationClipName, callback));
		}

		private IEnumerator PlayAnimationRoutine (Animation animationName, string animationClipName, System.Action callback)
		{
			animationName.Play (animationClipName);
			// Checked once per frame; a disabled Animation component ends the wait early so the
			// callback still fires. If the clip is not playing right after Play, the loop is
			// skipped and the callback runs inside the StartCoroutine call itself.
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
			// Alpha is forced to 1 before the entry clip so the view is visible while it plays.
			GetComponent<AnimatedAlpha>().alpha = 1f;

			// Starts at 1 and drops to 0 in the completion callback; if that callback has already
			// fired synchronously, the wait loop below is skipped.
			int waitCount = 0;

			++waitCount;
			string clipName = "ChallengeWarFieldTopViewIn";
			AnimationState topViewAnimState = topViewAnimation[clipName];
			// normalizedTime 0 with speed 1 plays the clip forward from its first frame.
			topViewAnimState.normalizedTime = 0f;
			topViewAnimState.speed = 1;

			PlayAnimation (topViewAnimation, clipName, () =>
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
			string clipName = "ChallengeWarFieldTopViewIn";
			AnimationState topViewAnimState = topViewAnimation[clipName];
			// Reuses the entry clip backward: normalizedTime 1 with speed -1 runs it from its last
			// frame to its first, undoing Show.
			topViewAnimState.normalizedTime = 1f;
			topViewAnimState.speed = -1;

			PlayAnimation (topViewAnimation, clipName, () =>
			{
				waitCount--;
			});

			while (waitCount > 0)
			{
				yield return null;
			}

			// Alpha goes to 0 only after the reverse playback has finished, so the exit motion
			// stays visible.
			GetComponent<AnimatedAlpha>().alpha = 0f;

			if (callback != null) callback ();
		}

		public void ShowContent (System.Action callback)
		{
			StartCoroutine (ShowContentRoutine (callback));
		}

		private IEnumerator ShowContentRoutine (System.Action callback)
		{
			int waitCount = 0;

			++waitCount;
			string clipName = "ChallengeWarFieldTopViewOut";
			AnimationState topViewAnimState = topViewAnimation[clipName];
			// Content appears by running the exit clip in reverse; HideContent plays the same clip
			// forward from 0.
			topViewAnimState.normalizedTime = 1f;
			topViewAnimState.speed = -1;
		
			PlayAnimation (topViewAnimation, clipName, () =>
			{
				waitCount--;
			});


			while (waitCount > 0)
			{
				yield return null;
			}

			if (callback != null) callback ();
		}

		public void HideContent (System.Action callback)
		{
			StartCoroutine (HideContentRoutine (callback));
		}

		private IEnumerator HideContentRoutine (System.Action callback)
		{
			int waitCount = 0;

			++waitCount;
			string clipName = "ChallengeWarFieldTopViewOut";
			AnimationState topViewAnimState = topViewAnimation[clipName];
			topViewAnimState.normalizedTime = 0f;
			topViewAnimState.speed = 1;

			PlayAnimation (topViewAnimation, clipName, () =>
			{
				waitCount--;
			});

			while (waitCount > 0)
			{
				yield return null;
			}

			if (callback != null) callback ();
		}

		public void ShowFixedContent (System.Action callback)
		{
			StartCoroutine (ShowFixedContentRoutine (callback));
		}

		private IEnumerator ShowFixedContentRoutine (System.Action callback)
		{
			// Same flow as Show but with the fixed-content entry clip, played forward from the
			// start.
			GetComponent<AnimatedAlpha>().alpha = 1f;

			int waitCount = 0;

			++waitCount;
			string clipName = "ChallengeWarFieldTopFixedContentViewIn";
			AnimationState topViewAnimState = topViewAnimation[clipName];
			topViewAnimState.normalizedTime = 0f;
			topViewAnimState.speed = 1;
		
			PlayAnimation (topViewAnimation, clipName, () =>
			{
				waitCount--;
			});


			while (waitCount > 0)
			{
				yield return null;
			}

			if (callback != null) callback ();
		}
	}
}
