using System;
using UnityEngine;

namespace Landetix.GameComponent.Gacha
{
	/// <summary>
	/// Plays the simple moves of a gacha UI part between its initial and its destination state
	/// (position, alpha, rotation): forward moves toward the destination, backward back toward the
	/// initial state; onFinished runs when the move ends. Initialize takes the part's state at
	/// that time as its initial state.
	/// </summary>
	public class AnimationObject : MonoBehaviour
	{
		[SerializeField]
		private Vector3 initPos;

		[SerializeField]
		private Vector3 destPos;

		[SerializeField]
		private float initAlpha = 0f;

		[SerializeField]
		private float destAlpha = 1f;

		[SerializeField]
		private Vector3 initRotation;

		[SerializeField]
		private Vector3 destRotation;

		public GameObject SelfObject { get { return gameObject; } }

		public Vector3 InitPos { get { return initPos; } }

		public Vector3 DestPos { get { return destPos; } }

		public void Initialize()
		{
			initPos = transform.localPosition;
			initRotation = transform.localRotation.eulerAngles;
			UIRect rect = GetComponent<UIRect>();
			if (rect != null)
			{
				initAlpha = rect.alpha;
			}
		}

		public void ForceSetPosition(bool forward)
		{
			transform.localPosition = forward ? destPos : initPos;
		}

		public void ForceSetAlpha(bool forward)
		{
			UIRect rect = GetComponent<UIRect>();
			if (rect != null)
			{
				rect.alpha = forward ? destAlpha : initAlpha;
			}
		}

		/// <summary> The tween is handed back, so a caller can change what runs when it ends. </summary>
		public global::TweenAlpha TweenAlpha(Action onFinished, bool forward, float duration)
		{
			global::TweenAlpha tween = global::TweenAlpha.Begin(gameObject, duration, forward ? destAlpha : initAlpha);
			SetOnFinished(tween, onFinished);
			return tween;
		}

		public void TweenRotation(Action onFinished, bool forward, float duration)
		{
			global::TweenRotation tween = UITweener.Begin<global::TweenRotation>(gameObject, duration);
			tween.from = transform.localRotation.eulerAngles;
			tween.to = forward ? destRotation : initRotation;
			SetOnFinished(tween, onFinished);
		}

		public void SpringPosition(Action onFinished, bool forward, float strength)
		{
			global::SpringPosition spring = global::SpringPosition.Begin(gameObject, forward ? destPos : initPos, strength);
			spring.onFinished = onFinished == null ? null : new global::SpringPosition.OnFinished(() => onFinished());
		}

		private static void SetOnFinished(UITweener tween, Action onFinished)
		{
			tween.onFinished.Clear();
			if (onFinished != null)
			{
				EventDelegate.Add(tween.onFinished, new EventDelegate(() => onFinished()), true);
			}
		}
	}
}
