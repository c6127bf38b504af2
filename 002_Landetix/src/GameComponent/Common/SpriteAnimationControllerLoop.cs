using System;
using UnityEngine;

namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// Plays a frame animation on the UISprite beside it over and over: the sprite shows each of
	/// spriteNames in turn, framesPerSecond of them a second. StopAnimationAfterPlay lets the
	/// running loop reach its last frame and then stops on the first one.
	/// </summary>
	[RequireComponent(typeof(UISprite))]
	public class SpriteAnimationControllerLoop : GameBehaviour
	{
		[SerializeField]
		private string[] spriteNames = new string[0];

		[SerializeField]
		private float framesPerSecond = 30f;

		private bool playing;

		private bool stopAfterPlay;

		private float frameTime;

		public event Action OnFrameUpdated;

		public int CurrentFrame { get; private set; }

		public int NumFrames
		{
			get { return spriteNames.Length; }
		}

		public void StartAnimation()
		{
			stopAfterPlay = false;
			if (playing)
			{
				return;
			}
			playing = true;
			frameTime = 0f;
			ShowFrame(0);
		}

		public void StopAnimationAfterPlay()
		{
			stopAfterPlay = true;
		}

		private void Update()
		{
			if (!playing || NumFrames == 0)
			{
				return;
			}
			frameTime += Time.deltaTime;
			float interval = 1f / framesPerSecond;
			while (playing && frameTime >= interval)
			{
				frameTime -= interval;
				int next = CurrentFrame + 1;
				if (next >= NumFrames)
				{
					next = 0;
					if (stopAfterPlay)
					{
						playing = false;
					}
				}
				ShowFrame(next);
			}
		}

		private void ShowFrame(int frame)
		{
			CurrentFrame = frame;
			if (NumFrames > 0)
			{
				GetComponent<UISprite>().spriteName = spriteNames[frame];
			}
			if (OnFrameUpdated != null)
			{
				OnFrameUpdated();
			}
		}
	}
}
