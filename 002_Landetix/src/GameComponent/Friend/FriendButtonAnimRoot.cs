using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Friend
{
	/// <summary>
	/// Root of one friend-screen button: Show and Hide turn the button on and off, playing the
	/// named fade clip first when one is given (an empty name switches at once), then call
	/// onFinished.
	/// </summary>
	public class FriendButtonAnimRoot : MonoBehaviour
	{
		[SerializeField]
		private UIButton button;

		[SerializeField]
		private Animation anim;

		public UIButton Button
		{
			get { return button; }
		}

		public void Show(string animName = "", Action onFinished = null)
		{
			gameObject.SetActive(true);
			Play(animName, false, onFinished);
		}

		public void Hide(string animName = "", Action onFinished = null)
		{
			if (!gameObject.activeInHierarchy)
			{
				if (onFinished != null) { onFinished(); }
				return;
			}
			Play(animName, true, onFinished);
		}

		private void Play(string animName, bool deactivate, Action onFinished)
		{
			if (string.IsNullOrEmpty(animName) || anim == null || !anim.Play(animName))
			{
				Finish(deactivate, onFinished);
				return;
			}
			StartCoroutine(WaitAnimation(animName, deactivate, onFinished));
		}

		private IEnumerator WaitAnimation(string animName, bool deactivate, Action onFinished)
		{
			while (anim.IsPlaying(animName))
			{
				yield return null;
			}
			Finish(deactivate, onFinished);
		}

		private void Finish(bool deactivate, Action onFinished)
		{
			if (deactivate)
			{
				gameObject.SetActive(false);
			}
			if (onFinished != null)
			{
				onFinished();
			}
		}
	}
}
