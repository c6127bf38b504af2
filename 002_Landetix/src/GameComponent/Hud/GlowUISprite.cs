using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Hud
{
	/// <summary>
	/// A sprite that lights up for a moment (Glow): its colour goes to the glow colour and back
	/// over the duration, e.g. when the value beside it rises.
	/// </summary>
	[RequireComponent(typeof(UISprite))]
	public class GlowUISprite : GameBehaviour
	{
		[SerializeField]
		private Color glowColor = Color.white;

		[SerializeField]
		private float duration = 0.6f;

		private UISprite sprite;

		private Color baseColor;

		private bool glowing;

		public void Glow()
		{
			if (sprite == null)
			{
				sprite = GetComponent<UISprite>();
			}
			if (!glowing)
			{
				baseColor = sprite.color;
			}
			StopAllCoroutines();
			StartCoroutine(GlowRoutine());
		}

		private IEnumerator GlowRoutine()
		{
			glowing = true;
			float half = duration * 0.5f;
			for (float time = 0f; time < duration; time += Time.deltaTime)
			{
				float rate = time < half ? time / half : (duration - time) / half;
				sprite.color = Color.Lerp(baseColor, glowColor, rate);
				yield return null;
			}
			sprite.color = baseColor;
			glowing = false;
		}
	}
}
