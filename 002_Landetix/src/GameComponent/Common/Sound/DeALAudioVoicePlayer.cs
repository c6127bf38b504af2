using System;
using TeldaRel;
using TeldaRel.DeAL;

namespace Landetix.GameComponent.Common.Sound
{
	/// <summary>
	/// Plays one character's voices: Initialize loads the character's voice bank (AudioBank), Play
	/// plays its voice for a situation (a PlayVoiceSituations value). The bank is unloaded with the
	/// player unless unloadBankOnDestroy is cleared.
	/// </summary>
	public class DeALAudioVoicePlayer : GameBehaviour
	{
		public bool unloadBankOnDestroy = true;

		private int characterId;

		public AudioBank AudioBank { get; private set; }

		public void Initialize(int characterId)
		{
			this.characterId = characterId;
			string bankName = Singleton<DeALAudio>.Instance.GetVoiceBankName(characterId);
			Singleton<DeALAudio>.Instance.LoadBank(bankName);
			AudioBank = AudioControlManager.AudioProject.GetBank(bankName);
		}

		public AudioEvent Play(int situation, Action<PlayCompletedAudioNotice> onCompleted = null)
		{
			if (AudioBank == null)
			{
				return null;
			}
			return Singleton<DeALAudio>.Instance.Play(AudioBank.BankName, ((PlayVoiceSituations)situation).ToString(), onCompleted);
		}

		public void UnloadBank()
		{
			if (AudioBank == null)
			{
				return;
			}
			Singleton<DeALAudio>.Instance.UnloadVoiceBank(characterId);
			AudioBank = null;
		}

		private void OnDestroy()
		{
			if (unloadBankOnDestroy && Singleton<DeALAudio>.IsInstanceExist)
			{
				UnloadBank();
			}
		}
	}
}
