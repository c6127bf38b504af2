/*
 * Plays a one-shot pulse on the required TweenScale. The object scales from 1 up to targetScale
 * over 30% of duration, then ZoomEnd waits 40% of duration and reverses the scale. For example,
 * with duration 1.0 that is 0.3 s up, a 0.4 s pause and 0.3 s down.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Tutorial;

using UnityEngine;

namespace Landetix.GameComponent.Hud
{
	[RequireComponent(typeof(TweenScale))]
	public class ZoomObject : GameBehaviour
	{
		EventDelegate del;
		TweenScale tweenScale;

		[SerializeField]
		private float targetScale= 1.3f;
		[SerializeField]
		private float duration = 1.0f;

		void Awake()
		{
			// These values are applied once in Awake, so later edits to targetScale or duration do
			// not affect the tween.
			tweenScale = gameObject.GetComponent<TweenScale>();
			tweenScale.enabled = false;
			tweenScale.duration = duration * 0.3f;
			tweenScale.to = Vector3.one * targetScale;
			tweenScale.from = Vector3.one;
		}
		
		public void Zoom()
		{
			if(tweenScale!= null)
			{
				// Clears the reverse delay that ZoomEnd set, so a repeated zoom starts
				// immediately.
				tweenScale.delay = 0.0f;
				// The finish handler is bound by the method name "ZoomEnd", so renaming that
				// method breaks the pulse.
				del = new EventDelegate(this, "ZoomEnd");
				tweenScale.SetOnFinished(del);
				tweenScale.PlayForward();
			}
		}
		void ZoomEnd()
		{			
			// The forward handler is swapped for an empty one so that finishing the reverse does
			// not call ZoomEnd again.
			tweenScale.RemoveOnFinished(del);
			tweenScale.delay = duration * 0.4f;
			tweenScale.SetOnFinished(()=>{});
			tweenScale.PlayReverse();
		}
	}
}
