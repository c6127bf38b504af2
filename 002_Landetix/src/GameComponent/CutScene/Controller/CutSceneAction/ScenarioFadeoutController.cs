using System;
using UnityEngine;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	/// <summary>
	/// The black cover over a scenario background. Fadein clears it; Play covers the background
	/// over Duration seconds and then raises EndAnimation.
	/// </summary>
	public class ScenarioFadeoutController : GameBehaviour
	{
		public float Duration = 1f;

		public event Action EndAnimation;

		public void Fadein()
		{
			TweenAlpha.Begin(gameObject, Duration, 0f);
		}

		public void Play()
		{
			TweenAlpha tween = TweenAlpha.Begin(gameObject, Duration, 1f);
			EventDelegate.Add(tween.onFinished, OnFinished, true);
		}

		private void OnFinished()
		{
			if (EndAnimation != null) {
				EndAnimation();
			}
		}
	}
}
