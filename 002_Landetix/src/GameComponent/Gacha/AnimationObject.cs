using System;
using UnityEngine;

namespace Landetix.GameComponent.Gacha
{
	/// <summary>
	/// Plays the simple in/out moves of a gacha UI part. forward plays toward the shown state
	/// (shownAlpha, shownPosition), backward toward the hidden one; onFinished runs when the move
	/// ends.
	/// </summary>
	public class AnimationObject : MonoBehaviour
	{
		[SerializeField]
		private float shownAlpha = 1f;

		[SerializeField]
		private float hiddenAlpha = 0f;

		[SerializeField]
		private Vector3 shownPosition;

		[SerializeField]
		private Vector3 hiddenPosition;

		public void TweenAlpha(Action onFinished, bool forward, float duration)
		{
			global::TweenAlpha tween = global::TweenAlpha.Begin(gameObject, duration, forward ? shownAlpha : hiddenAlpha);
			tween.onFinished.Clear();
			if (onFinished != null)
			{
				EventDelegate.Add(tween.onFinished, new EventDelegate(() => onFinished()), true);
			}
		}

		public void SpringPosition(Action onFinished, bool forward, float strength)
		{
			global::SpringPosition spring = global::SpringPosition.Begin(gameObject, forward ? shownPosition : hiddenPosition, strength);
			spring.onFinished = onFinished == null ? null : new global::SpringPosition.OnFinished(() => onFinished());
		}
	}
}
