using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TeldaRel;
using TeldaRel.DeAL;
using UnityEngine;

namespace Landetix.GameComponent.Common.Sound
{
	/// <summary>
	/// Loads a scene's sound banks when it starts and raises AllAudioBankLoaded once each of them
	/// has finished loading (or failed to); the banks are unloaded with the scene.
	/// </summary>
	public class DeALAudioBankLoader : GameBehaviour
	{
		[SerializeField]
		private List<string> bankNames = new List<string>();

		[SerializeField]
		private bool unloadOnDestroy = true;

		public event Action AllAudioBankLoaded;

		private void Start()
		{
			foreach (string bankName in bankNames)
			{
				Singleton<DeALAudio>.Instance.LoadBank(bankName);
			}
			StartCoroutine(WaitAllBankLoaded());
		}

		private IEnumerator WaitAllBankLoaded()
		{
			while (!AudioControlManager.AudioProject.IsEternalStatus)
			{
				yield return null;
			}
			while (AudioControlManager.IsAudioProjectAvailable && bankNames.Any(name => !AudioControlManager.AudioProject.GetBank(name).IsEternalStatus))
			{
				yield return null;
			}
			if (AllAudioBankLoaded != null)
			{
				AllAudioBankLoaded();
			}
		}

		private void OnDestroy()
		{
			if (!unloadOnDestroy || !Singleton<DeALAudio>.IsInstanceExist)
			{
				return;
			}
			foreach (string bankName in bankNames)
			{
				Singleton<DeALAudio>.Instance.UnloadBank(bankName);
			}
		}
	}
}
