/*
 * Builds a one-off level-up animation on Start by adding NGUI tween components to its own object.
 * Over the first second the object hops 50 units up and back while spinning one full turn. A scale
 * pulse from 1 to 2 and back runs from 1.0 s to 1.6 s, and the object fades out from 3.0 s to 3.5
 * s. The serialized delay shifts every step except the fade, whose times are absolute.
 */
using UnityEngine;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.City
{
	public class LevelUpEffectCtrl : GameBehaviour
	{
		[SerializeField]
		private float delay;
		
		void Start()
		{
			AddTweenPosition(0 + delay, 0.5f + delay, new Vector3(), new Vector3(0, 50, 0));
			AddTweenPosition(0.5f + delay, 1.0f + delay, new Vector3(0, 50, 0), new Vector3());
			AddTweenRotation(0 + delay, 1.0f + delay, new Vector3(), new Vector3(0, 360, 0));
			AddTweenScale(1.0f + delay, 1.3f + delay, new Vector3(1, 1, 1), new Vector3(2, 2, 2));
			AddTweenScale(1.3f + delay, 1.6f + delay, new Vector3(2, 2, 2), new Vector3(1, 1, 1));
			AddTweenAlpha(3.0f, 3.5f, 1f, 0f);
		}
		
		void Update()
		{
		}
		
		/// <summary>
		/// Turns a start and end time into a delay and a duration, swapping reversed times so the
		/// duration is not negative; e.g. 1.3 and 1.0 give delay 1.0 and duration 0.3. Each call
		/// adds a new component, so repeated calls stack tweens on the same object.
		/// </summary>
		private void AddTweenPosition(float inStartTime, float inEndTime, Vector3 inFrom, Vector3 inTo)
		{
			if (inStartTime > inEndTime)
			{
				float swap = inStartTime;

				inStartTime = inEndTime;
				inEndTime = swap;
			}

			TweenPosition tweenPosition = gameObject.AddComponent<TweenPosition>();
			tweenPosition.duration = inEndTime - inStartTime;
			tweenPosition.delay = inStartTime;
			tweenPosition.from = inFrom;
			tweenPosition.to = inTo;
		}
		
		private void AddTweenRotation(float inStartTime, float inEndTime, Vector3 inFromRot, Vector3 inToRot)
		{
			if (inStartTime > inEndTime)
			{
				float swap = inStartTime;

				inStartTime = inEndTime;
				inEndTime = swap;
			}

			TweenRotation tweenRotation = gameObject.AddComponent<TweenRotation>();
			tweenRotation.duration = inEndTime - inStartTime;
			tweenRotation.delay = inStartTime;
			tweenRotation.from = inFromRot;
			tweenRotation.to = inToRot;
		}
		private void AddTweenScale(float inStartTime, float inEndTime, Vector3 inFromScale, Vector3 inToScale)
		{
			if (inStartTime > inEndTime)
			{
				float swap = inStartTime;

				inStartTime = inEndTime;
				inEndTime = swap;
			}

			TweenScale tweenScale = gameObject.AddComponent<TweenScale>();
			tweenScale.duration = inEndTime - inStartTime;
			tweenScale.delay = inStartTime;
			tweenScale.from = inFromScale;
			tweenScale.to = inToScale;
		}
		private void AddTweenAlpha(float inStartTime, float inEndTime, float inFromAlpha, float inToAlpha)
		{
			if (inStartTime > inEndTime)
			{
				float swap = inStartTime;

				inStartTime = inEndTime;
				inEndTime = swap;
			}

			TweenAlpha tweenAlpha = gameObject.AddComponent<TweenAlpha>();
			tweenAlpha.duration = inEndTime - inStartTime;
			tweenAlpha.delay = inStartTime;
			tweenAlpha.from = inFromAlpha;
			tweenAlpha.to = inToAlpha;
		}
	}

}
