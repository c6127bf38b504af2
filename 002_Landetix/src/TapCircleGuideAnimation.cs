/*
 * Loops a numbered sprite animation for a tap guide and plays one sound effect per loop. Initalize
 * starts loading the sound bank. Play starts a coroutine that waits for that bank, then steps
 * through frames named tap02_NN up to tap02_20, holding the last frame before restarting from 00.
 * Stop ends every coroutine on this component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Landetix.GameComponent.Common.Sound;

namespace Landetix
{
	public class TapCircleGuideAnimation : GameBehaviour
	{
		[SerializeField]
		private float secsPerSprite = 0.35f;
		[SerializeField]
		private UISprite sprite;
		private int max = 20;
		[SerializeField]
		private int waitOnEndMillSeconds = 20;
		
		/// <summary>
		/// The sound plays once per loop, the first time the frame number reaches 3 or more.
		/// </summary>
		private int tapAnimationSEPlayTiming=3;
		
		void Start()
		{
		}
		
		void Update()
		{
		}
		
		public void Initalize()
		{
			DeALAudio.Instance.LoadBank("CommonNaviSE");
		}
		
		private IEnumerator WaitForInitializer()
		{
			while(!DeALAudio.Instance.IsBankLoaded("CommonNaviSE"))
			{
				yield return null;
			}
		}
		
		private IEnumerator AnimationUpdate()
		{
			var waitForInitializer = WaitForInitializer();
			// Draining the inner enumerator here runs the wait inside this coroutine, with no
			// nested StartCoroutine.
			while(waitForInitializer.MoveNext())
			{
				yield return waitForInitializer.Current;
			}
			
			float time=0;
			int spriteNumber=0;
			bool soundPlayed = false; 
			while(true)
			{
				// The frame number is zero-padded to two digits, so 7 becomes tap02_07.
				sprite.spriteName = "tap02_"+spriteNumber.ToString("00");
				
				if(tapAnimationSEPlayTiming<=spriteNumber && !soundPlayed)
				{
					DeALAudio.Instance.Play("CommonNaviSE", "Navi_InkCircle");
					soundPlayed=true;
				}
				
				if(spriteNumber==max)
				{
					// Divided by 1000, so the default of 20 holds the last frame for 0.02 s.
					yield return new WaitForSeconds(waitOnEndMillSeconds/1000f);
					time=0;
					spriteNumber=0;
					soundPlayed = false;
				}
				else
				{
					time+=Time.deltaTime;
					if(secsPerSprite <= time)
					{
						// spriteNumber advances once per elapsed interval and the remainder is
						// kept: with 0.35 s per sprite, 0.8 s gives 0 + 2 and keeps 0.1 s.
						int steps = (int)Math.Floor(time/secsPerSprite);
						spriteNumber += steps;
						time -= steps*secsPerSprite;
						if(max<spriteNumber)
						{
							spriteNumber = max;
						}
					}	
				}
				
				yield return null;
			}
		}
		
		public void Play()
		{
			StartCoroutine(this.AnimationUpdate());
		}
		
		public void Stop()
		{
			StopAllCoroutines();
		}
	}
}
