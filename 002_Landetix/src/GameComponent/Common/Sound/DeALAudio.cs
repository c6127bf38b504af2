using System;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.DeAL;

namespace Landetix.GameComponent.Common.Sound
{
	/// <summary>
	/// The game's way to its sounds (TeldaRel.DeAL): loads and unloads the sound banks by name,
	/// plays a bank's event, plays a character's voice from its voice bank, and holds the BGM, SE and
	/// voice channels whose volume the settings change.
	/// </summary>
	public class DeALAudio : Singleton<DeALAudio>
	{
		private const string VoiceBankNameFormat = "Voice_{0}";

		private readonly HashSet<string> loadedBankNames = new HashSet<string>();

		private readonly DeALAudioChannel bgmChannel = new DeALAudioChannel("BGM");
		private readonly DeALAudioChannel seChannel = new DeALAudioChannel("SE");
		private readonly DeALAudioChannel voiceChannel = new DeALAudioChannel("Voice");

		/// <summary> Plays the event of the bank; null when the bank is not loaded (yet) or has no such event. </summary>
		public AudioEvent Play(string bankName, string eventName)
		{
			return Play(bankName, eventName, null);
		}

		/// <summary> Plays a sound named in AudioCollection. </summary>
		public AudioEvent Play(AudioCollection.Sound sound)
		{
			return Play(sound.BankName, sound.EventName, null);
		}

		public AudioEvent Play(string bankName, string eventName, Action<PlayCompletedAudioNotice> onCompleted)
		{
			if (!AudioControlManager.IsAudioProjectAvailable || string.IsNullOrEmpty(bankName))
			{
				return null;
			}
			loadedBankNames.Add(bankName);
			return AudioControlManager.AudioProject.GetBank(bankName).PlayEvent(eventName, onCompleted);
		}

		public void LoadBank(string bankName)
		{
			if (string.IsNullOrEmpty(bankName))
			{
				return;
			}
			loadedBankNames.Add(bankName);
			AudioControlManager.AudioProject.GetBank(bankName);
		}

		public void UnloadBank(string bankName)
		{
			if (bankName == null || !loadedBankNames.Remove(bankName))
			{
				return;
			}
			AudioControlManager.AudioProject.GetBank(bankName).Unload();
		}

		public bool IsBankLoaded(string bankName)
		{
			return bankName != null && loadedBankNames.Contains(bankName) && AudioControlManager.AudioProject.GetBank(bankName).IsAvailable;
		}

		public string GetVoiceBankName(int characterId)
		{
			return string.Format(VoiceBankNameFormat, characterId);
		}

		public void LoadVoiceBank(int characterId)
		{
			LoadBank(GetVoiceBankName(characterId));
		}

		public void UnloadVoiceBank(int characterId)
		{
			UnloadBank(GetVoiceBankName(characterId));
		}

		/// <summary> Plays the character's voice for the situation (a PlayVoiceSituations value). </summary>
		public AudioEvent PlayVoice(int situation, int characterId, Action<PlayCompletedAudioNotice> onCompleted = null)
		{
			return Play(GetVoiceBankName(characterId), ((PlayVoiceSituations)situation).ToString(), onCompleted);
		}

		public DeALAudioChannel GetBGMChannel()
		{
			return bgmChannel;
		}

		public DeALAudioChannel GetSEChannel()
		{
			return seChannel;
		}

		public DeALAudioChannel GetVoiceChannel()
		{
			return voiceChannel;
		}
	}
}
