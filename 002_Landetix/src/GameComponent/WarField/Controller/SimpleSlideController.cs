using System.Collections;
using UnityEngine;
using System;

namespace Landetix.GameComponent.WarField.Controller
{
	/// <summary>
	/// Plays "SlideIn", holds for stopTime seconds unless skipped, then plays "SlideOut" and
	/// invokes the callback. Update stays disabled between plays.
	/// </summary>
	public class SimpleSlideController : MonoBehaviour
	{
		[SerializeField]
		private float stopTime;
		private Animation anim;
		private float remainingStopTime;
		
		
		private void Start()
		{
			anim = GetComponent<Animation>();
			// Disabled until Play so Update does not tick the countdown while the banner is idle.
			this.enabled = false;
		}
		
		private void Update()
		{
			if(0.0f < remainingStopTime)
			{
				remainingStopTime -= Time.deltaTime;
			}
		}
		
		public void Initialize()
		{
		}
		
		/// <summary>
		/// Only clears a running pause; calling it outside the hold does nothing.
		/// </summary>
		public void SkipStop()
		{
			if(0.0f < remainingStopTime)
			{
				remainingStopTime = 0.0f;
			}
		}
		
		public IEnumerator Play(Action callback)
		{
			yield return StartCoroutine(SlideIn(callback));
		}
		
		private IEnumerator SlideIn(Action callback)
		{
			this.enabled = true;
			anim.Play("SlideIn");
			yield return null; // wait for all events to be executed. If this is not done, isPlaying cchanges to false
			while(anim.isPlaying)
			{
				yield return null;
			}
			// A stopTime of zero or less skips the hold and goes straight to SlideOut.
			if(0.0f < stopTime)
			{
				remainingStopTime = stopTime;
				// Update counts this down each frame, and SkipStop can zero it early.
				while(0.0f < remainingStopTime)
				{
					yield return null;
				}
			}
			yield return StartCoroutine(SlideOut(callback));
		}
		
		private IEnumerator SlideOut(Action callback)
		{
			this.enabled = true;
			anim.Play("SlideOut");
			yield return null; // wait for all events to be executed. If this is not done, isPlaying cchanges to false
			while(anim.isPlaying)
			{
				yield return null;
			}
			this.enabled = false;
			if(null != callback)
			{
				callback();
			}
		}
	}
}
