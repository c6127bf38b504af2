/*
 * Abandons the war field after an error: a dialog's OK starts the abort, which clears the war
 * field's cached data, aborts the chain, runs the owner's callback and switches to TargetScene,
 * set to the city scene by Initialize. Initialize must run before ShowAbortDialog or Abort.
 */
using UnityEngine;
using System;
using System.Collections;
using Landetix.GameComponent.Common;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common.UI;
using TeldaRel.Transaction;
using TeldaRel.Localize;
using Landetix.GameComponent.WarField.Model.Chain;

namespace Landetix.GameComponent.WarField.Controller
{
	public class WarFieldAbortionController : GameBehaviour
	{
		public Scenes? TargetScene { get; set; }
		
		private Action onAbort;
		
		public void Initialize(Action onAbort)
		{
			this.TargetScene = Scenes.City;
			
			this.onAbort = onAbort;
		}
		
		public AlertDialog ShowAbortDialog()
		{
			AlertDialog dialog = AlertDialog.OpenOk(this.GetComponentInChildren<UIRoot>().transform
			                              			, Text.Get("error.default_error_message")
			                              			, Text.Get("error.return_to_city", string.Empty, string.Empty)
			                              			, () => { this.Abort (); }
			                          				, false);
			// The dialog is shown over a gray mask.
			dialog.GrayMask = true;
			return dialog;
		}
		
		public void Abort()
		{
			// once abort flow is not normal sequence, log is troublesome, so here is log at starting process
			Debug.Log("Abort WarField");
			this.StartCoroutine(this.AbortRoutine());
			
			// Audio is stopped after the coroutine has started, and a failure there is only logged
			// so it cannot stop the abort.
			try
			{
				this.GetComponent<WarFieldAudioController>().Stop();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
		
		private IEnumerator AbortRoutine()
		{
			// remove heap relation DAO
			HeapManager.Remove("WarField.CurrentWarFieldID");
			HeapManager.Remove("WarField.BattleResult");
			HeapManager.Remove("WarField.FriendCharacterModel");
			
			// remove session data
			UserWarFieldSessionData userWarFieldSessionDataDao = (UserWarFieldSessionData)HeapManager.Get(typeof(UserWarFieldSessionData).ToString());
			if (userWarFieldSessionDataDao != null)
			{
				// Every entry is removed, since the predicate accepts all of them.
				userWarFieldSessionDataDao.RemoveMatchedEntries<UserWarFieldSessionDataEntry>(entry => true);
			}
			
			UserLootData userLootDataDao = (UserLootData)HeapManager.Get (typeof(UserLootData).ToString());
			if (userLootDataDao != null)
			{
				userLootDataDao.RemoveMatchedEntries<UserLootDataEntry>(entry => true);
			}
			
			UserWarFieldEventPreLotData userWarFieldEventPreLotDataDao = (UserWarFieldEventPreLotData)HeapManager.Get (typeof(UserWarFieldEventPreLotData).ToString());
			if (userWarFieldEventPreLotDataDao != null)
			{
				userWarFieldEventPreLotDataDao.RemoveMatchedEntries<UserWarFieldEventPreLotDataEntry>(entry => true);
			}
			
			WarFieldChain warFieldChain = this.GetComponent<WarFieldChain>();
			if (warFieldChain != null)
			{
				// The chain, when present, is aborted before the owner's callback runs.
				warFieldChain.Abort();
			}
			
			if (this.onAbort != null)
			{
				this.onAbort();
			}
			
			HeapManager.UpdateDirtyDao(false);
			
			int tryCount = 0;
			// Retries every 0.2 seconds; after the 50th failed attempt, about 9.8 seconds in, it
			// throws, which ends the coroutine without releasing the touch guard. TargetScene must
			// not be null here.
			while (SceneSwitcher.SwitchScene(TargetScene.Value, null, string.Empty) == false)
			{
				++tryCount;
				if (tryCount >= 50)
				{
					throw new Exception("SceneSwitcher.SwitchScene failed.");
				}
				
				yield return new WaitForSeconds(0.2f);
			}
			
			// Touch guards are released only after a successful scene switch.
			TouchGuardManager.UnguardAllIfNecessary("WarFieldUI");
		}
	}
}
