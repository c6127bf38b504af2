using System;
using System.Collections;

namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// Plays a movie over the whole screen, then calls back. Stand-in for the device's movie
	/// player, which is not rebuilt: no movie is decoded or drawn, and the movie ends on the next
	/// frame.
	/// </summary>
	public class FullScreenMovie : GameBehaviour
	{
		/// <summary> Whether a touch ends the movie early. </summary>
		public bool IsSkipWhenTouched { get; set; } = true;

		public string MoviePath { get; private set; }

		public void Initialize(string moviePath)
		{
			MoviePath = moviePath;
		}

		public void Play(Action onFinished)
		{
			StartCoroutine(PlayEnumerator(onFinished));
		}

		private IEnumerator PlayEnumerator(Action onFinished)
		{
			yield return null;
			if (onFinished != null)
			{
				onFinished();
			}
		}
	}
}
