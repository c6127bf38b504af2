using System;
using UnityEngine;

namespace Landetix.GameComponent.Trophy.UI
{
	/// <summary>
	/// While playing, swings a label alpha between 1 and 0 and back once a period and tells every
	/// listener, so all trophies of the list blink their labels together.
	/// </summary>
	public class TrophyUIListLabelAlphaNotifier : GameBehaviour
	{
		public event Action<float> ValueChanged = delegate { };

		[SerializeField]
		private float period = 4.0f;

		private bool isPlaying;
		private float elapsedTime;

		public void Play()
		{
			this.isPlaying = true;
			this.elapsedTime = 0.0f;
		}

		/// <summary>
		/// Stops and puts the labels back to full alpha.
		/// </summary>
		public void Stop()
		{
			this.isPlaying = false;
			this.ValueChanged(1.0f);
		}

		private void Update()
		{
			if (!this.isPlaying) {
				return;
			}
			this.elapsedTime += Time.deltaTime;
			this.ValueChanged(0.5f + 0.5f * Mathf.Cos(2.0f * Mathf.PI * this.elapsedTime / this.period));
		}
	}
}
