using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	/// <summary>
	/// The overlay that covers the NPC war field when its scene opens and while a battle dialog
	/// comes up: it fades in (to clear) and out (to opaque) over a given time, and stays in the
	/// scene for the next fade. IsFadeInState tells whether the field is shown.
	/// </summary>
	public class SceneFadeController : GameBehaviour
	{
		[SerializeField]
		private float fadeDuration = 0.5f;

		private UITexture texture;

		public float FadeDuration
		{
			get { return this.fadeDuration; }
		}

		public bool IsFadeInState { get; private set; }

		public void Initialize(float alpha)
		{
			this.texture = GetComponentInChildren<UITexture>();
			this.texture.alpha = alpha;
			this.IsFadeInState = alpha <= 0.0f;
		}

		public IEnumerator FadeIn(Action callback)
		{
			yield return StartCoroutine(FadeIn(this.fadeDuration));
			if (callback != null)
			{
				callback();
			}
		}

		public IEnumerator FadeIn(float duration)
		{
			yield return StartCoroutine(Fade(1.0f, 0.0f, duration));
			this.IsFadeInState = true;
		}

		public IEnumerator FadeOut(float duration)
		{
			this.IsFadeInState = false;
			yield return StartCoroutine(Fade(0.0f, 1.0f, duration));
		}

		private IEnumerator Fade(float from, float to, float duration)
		{
			if (this.texture == null)
			{
				this.texture = GetComponentInChildren<UITexture>();
			}
			float elapsed = 0.0f;
			while (elapsed < duration)
			{
				this.texture.alpha = Mathf.Lerp(from, to, elapsed / duration);
				elapsed += Time.deltaTime;
				yield return null;
			}
			this.texture.alpha = to;
		}
	}
}
