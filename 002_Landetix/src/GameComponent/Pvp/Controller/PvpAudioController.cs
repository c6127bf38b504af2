/*
 * Loads and plays PvP background music. Awake subscribes to the bank loader's event, and
 * WaitLoadingAllBank polls the resulting flag for about five seconds at most, then calls back.
 * PlayBgm ignores a request for the track already playing. Otherwise it stops the current track,
 * waits for it to end and starts the new one, and a later request cancels an earlier one that is
 * still waiting.
 */
using System;
using System.Collections;
using TeldaRel;
using DeAL = TeldaRel.DeAL;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Pvp.Model;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
	public class PvpAudioController : GameBehaviour
	{
		[SerializeField]
		private DeALAudioBankLoader audioBankLoader;
		private bool allBankLoaded;

		private DeAL.AudioEvent bgmAudioEvent;
		// Counts the PlayBgm calls that play; a call still waiting gives way to a later one.
		private int bgmRequestCount;

		// Use this for initialization
		private void Awake()
		{
			this.audioBankLoader.AllAudioBankLoaded +=
				new Action(this.AllBankLoaded);
		}

		public void WaitLoadingAllBank(Action callback)
		{
			StartCoroutine(WaitLoadingAllBankRoutine(callback));
		}

		private IEnumerator WaitLoadingAllBankRoutine(Action callback)
		{
			float elapsed = 0.0f;
			// The callback also runs on timeout, so it cannot tell whether every bank loaded.
			while(!allBankLoaded && elapsed <= 5.0f)
			{
				yield return null;
				elapsed += Time.deltaTime;
			}

			if(callback != null)
			{
				callback();
			}
		}

		private void AllBankLoaded()
		{
			this.allBankLoaded = true;
		}

		public void PlayBgm(string audioResource, string assetName, float? fadeOutDuration = null)
		{
			StartCoroutine(PlayBgmRoutine(audioResource, assetName, fadeOutDuration));
		}

		private IEnumerator PlayBgmRoutine(string bankName, string eventName, float? fadeOutDuration)
		{
			if(this.bgmAudioEvent != null)
			{
				if(this.bgmAudioEvent.BankName != bankName || this.bgmAudioEvent.EventName != eventName)
				{
					int request = ++this.bgmRequestCount;
					// Wait limit is 3 seconds, or twice the fade when the fade is longer: a
					// 4-second fade waits up to 8 seconds, and a 1-second fade up to 3.
					float wait = 3.0f;
					if(!fadeOutDuration.HasValue)
					{
						this.bgmAudioEvent.Stop();
					}
					else
					{
						this.bgmAudioEvent.Stop((float)fadeOutDuration);
						if(wait < (float)fadeOutDuration)
						{
							wait = (float)(fadeOutDuration) * 2.0f;
						}
					}
					// Ends early once the end notice clears bgmAudioEvent; on timeout the new
					// track is started anyway.
					while(this.bgmAudioEvent != null && wait > 0f)
					{
						yield return null;
						wait -= Time.deltaTime;
					}
					if(request != this.bgmRequestCount)
					{
						yield break;
					}

					this.bgmAudioEvent =
					Singleton<DeALAudio>.Instance.Play(bankName, eventName,
					                                   (notice) =>
					                                   {
						// Clearing the field on end lets a later PlayBgm start without waiting; an
						// old event that ends late leaves the one playing now in place.
						if(this.bgmAudioEvent == notice.AudioEvent)
						{
							this.bgmAudioEvent = null;
						}
					});
				}
			}
			else 
			{
				++this.bgmRequestCount;
				this.bgmAudioEvent =
				Singleton<DeALAudio>.Instance.Play(bankName, eventName,
				                                   (notice) =>
				                                   {
					if(this.bgmAudioEvent == notice.AudioEvent)
					{
						this.bgmAudioEvent = null;
					}
				});
			}
		}

		/// <summary>
		/// Stops the track without clearing bgmAudioEvent; only the end notice registered in
		/// PlayBgmRoutine clears that field.
		/// </summary>
		public void StopBgm(float? fadeOutDuration = null)
		{
			if(this.bgmAudioEvent != null)
			{
				if(!fadeOutDuration.HasValue)
				{
					this.bgmAudioEvent.Stop();
				}
				else
				{
					this.bgmAudioEvent.Stop((float)fadeOutDuration);
				}
			}
		}
	}
}
