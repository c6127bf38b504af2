/*
 * Plays rank-match background music through DeALAudio, keyed by an RmcBGMState value. The first
 * component to Awake becomes the static Instance. Each state maps to a bank and event name by its
 * numeric value. SetBGMState stops the music, starts it fresh, or fades out the current track and
 * starts the new one, adding a weather sound effect between Sunny and Fever.
 */
using System;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.DeAL;
using Landetix.GameComponent.Common.Sound;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcSoundController : GameBehaviour
	{
		#region Field

		private static RmcSoundController instance = null;

		private RmcBGMState bgmState;
		[SerializeField]
		private float bgmFadeTime = 0.2f;
		[SerializeField]
		private string bgmName = "___";

		/// <summary>
		/// Holds the events started by PlayBGM; a switch fades only the last entry and then clears
		/// the list.
		/// </summary>
		private List<AudioEvent> bgmAudioEventList = new List<AudioEvent>();

		/// <summary>
		/// Indexed together with events by the numeric value of RmcBGMState: entry 0 is empty, and
		/// any value above 3 throws IndexOutOfRangeException.
		/// </summary>
		private readonly string[] banks = new string[]
		{
			string.Empty,
			"RankmatchNormalBGM",
			"RankMatchFeverBGM",
			"CommonNormalBGM"
		};

		private readonly string[] events = new string[]
		{
			string.Empty,
			"BGM",
			"BGM",
			"BGM"
		};

		#endregion Field
	
		#region Property

		public static RmcSoundController Instance
		{
			get { return instance; }
		}

		public RmcBGMState BGMState
		{
			get { return this.bgmState; }
		}

		#endregion Property
		
		#region Constructor
		#endregion Constructor
	
		#region Function
        #region Public

		public bool IsBGMBankLoaded(RmcBGMState state)
		{
			return Singleton<DeALAudio>.Instance.IsBankLoaded(banks[(uint)state]);
		}
		
		public void SetBGMState(RmcBGMState state)
		{
			if (this.bgmState != state)
			{
				if (state == RmcBGMState.Stop)
				{
					this.StopBGM();
				}
				else if (this.bgmState == RmcBGMState.Stop || this.bgmAudioEventList.Count <= 0)
				{
					string[] names = this.GetBGMName(state);
					this.PlayBGM(names[0], names[1]);
					this.bgmState = state;
				}
				else
				{
					// Only the newest event is faded, over bgmFadeTime seconds, and the list is
					// cleared even if that event is no longer available.
					AudioEvent lastEvent = this.bgmAudioEventList[this.bgmAudioEventList.Count - 1];
					if (lastEvent.IsAvailable)
					{
						lastEvent.Stop(this.bgmFadeTime);
					}
					this.bgmAudioEventList.Clear();

					// Sunny → Fever plays "Rainy" and Fever → Sunny plays "Sunny"; other
					// transitions play no sound effect.
					if (this.bgmState == RmcBGMState.Sunny && state == RmcBGMState.Fever)
					{
						this.PlaySE("WarField3DSE", "Rainy");
					}
					else if (this.bgmState == RmcBGMState.Fever && state == RmcBGMState.Sunny)
					{
						this.PlaySE("WarField3DSE", "Sunny");
					}

					string[] names = this.GetBGMName(state);
					this.PlayBGM(names[0], names[1]);
					
					this.bgmState = state;
				}
			}
			
			// Runs even when the state is unchanged, so the inspector field always shows the last
			// requested state.
			this.bgmName = state.ToString();
		}

		public void StopBGM()
		{
			foreach (AudioEvent audioEvent in this.bgmAudioEventList)
			{
				if (audioEvent != null && audioEvent.IsAvailable)
				{
					// Each live event is paused and then stopped with no fade; afterwards the
					// state is Stop even if the list was empty.
					audioEvent.Pause();
					audioEvent.Stop();
				}
			}
			this.bgmAudioEventList.Clear();
			this.bgmState = RmcBGMState.Stop;
		}
		
		#endregion Public
        #region Private
		
		private void PlayBGM(string bankName, string eventName)
		{
            AudioEvent audioEvent = Singleton<DeALAudio>.Instance.Play(bankName, eventName);
			// A null event is not tracked, but the log line still prints and the caller still
			// records the new state.
			if (audioEvent != null)
			{
				this.bgmAudioEventList.Add(audioEvent);
			}
			Debug.Log(string.Format("<color=cyan>RmcSoundController:{0}, {1}</color>", bankName, eventName));
		}
		
		private void PlaySE(string bankName, string eventName)
		{
			Singleton<DeALAudio>.Instance.Play(bankName, eventName);
		}
		
		public string[] GetBGMName(RmcBGMState state)
		{
			// A state with value 1, for example, gives {"RankmatchNormalBGM", "BGM"}.
			return new string[2] { this.banks[(uint)state], this.events[(uint)state] };
		}
				
		#endregion Private
		#endregion Function

		#region LifeCycle with MonoBehaviour
		
		private void Awake()
		{
			if (instance != null)
			{
				Debug.LogWarning("RmcSoundController is already initialized.");
			
				return;
			}
		
			instance = this;
		}
		
		#endregion LifeCycle with MonoBehaviour
	}
}
