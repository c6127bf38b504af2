/*
 * Extensions for Unity's legacy Animation component. One coroutine plays a clip, waits until it
 * stops, then invokes a callback. Two helpers pose the object at the first or last frame of a clip
 * without leaving the clip playing.
 */
#region Namespace
using System;
using System.Collections;
using UnityEngine;
#endregion

namespace Landetix.Library
{
	public static class AnimationExtension
	{
		public static IEnumerator PlayWithCallback(this Animation animation, string animName, Action onFinish)
		{
			bool hasSucceeded = animation.Play(animName);

			if (hasSucceeded) {
				// Polls once per frame, so the callback fires on the first frame the clip is no
				// longer playing.
				while (animation.IsPlaying(animName)) {
					yield return null;
				}
			} else {
				Debug.LogError(string.Format("<color=yellow>PlayWithCallback Failed! GameObject:{0}, AnimationName:{1}</color>", animation.gameObject.name, animName));
			}

			// The callback runs even when Play failed, so callers continue either way.
			if (onFinish != null) {
				onFinish();
			}
		}

		public static void SampleBegin(this Animation animation, string animationName)
		{
			// Inactive objects are skipped and keep their current pose.
			if (!animation.gameObject.activeInHierarchy) {
				return;
			}

			var state = animation[animationName];
			state.enabled = true;
			state.weight = 1f;
			state.normalizedTime = 0f;
			animation.Sample();
			// Disabling the state after Sample stops the clip from advancing on later frames,
			// while the sampled pose stays applied.
			state.enabled = false;
		}

		public static void SampleEnd(this Animation animation, string animationName)
		{
			if (!animation.gameObject.activeInHierarchy) {
				return;
			}

			var state = animation[animationName];
			state.enabled = true;
			state.weight = 1f;
			state.normalizedTime = 1f;
			animation.Sample();
			state.enabled = false;
		}
	}
}
