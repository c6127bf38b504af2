/*
 * Ends an NPC war field. It waits for background talk to stop, then plays the win cut scenes if
 * the player side won, or a retire sound and the lose music if an opponent of the player side won,
 * and then closes the command dispatcher. Next it reads the first session entry held in
 * HeapManager, marks it confirmed, clears the session DAO, flushes dirty data and returns to the
 * NPC war field scene. The scene switch runs as its own coroutine on the controller while Execute
 * waits for the flush.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.DeAL;
using TeldaRel.Localize;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.NPCWarField.Controller;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.Model.CutScene;
using Landetix.Model.NPCWarFieldResult;
using Landetix.Model.WarField;
using Landetix.SceneRoot;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Command
{
	public class FinalizedCommand : CommandBase
	{
		public FinalizedCommand()
		{
			this.isPlayingCutIn = false;
		}

		public override IEnumerator Execute()
		{
			// Stop reports completion through a callback, so the flag is polled each frame until
			// the background talk has stopped.
			bool isStoppingTalk = true;
			this.WarFieldController.GetComponent<BackgroundCharacterTalkController>().Stop(delegate()
			{
				isStoppingTalk = false;
			});
			while (isStoppingTalk)
			{
				yield return null;
			}

			bool playRetireCutIn = false;
			string seName = null;
			List<ICutScene> cutScenes = null;
			// With no winner, neither branch runs and only the half-second pause follows.
			if (this.WarField.WinnerPlayer != null)
			{
				if (this.WarField.GetOpponentPlayersBySide(WarFieldSide.Player).Contains(this.WarField.WinnerPlayer))
				{
					playRetireCutIn = true;
					seName = "Retire";
					WarFieldController.GetComponent<NPCWarFieldRoot>().PlayBgm("WarFieldResultLoseBGM", "BGM", null);
				}
				else
				{
					cutScenes = this.WarField.NPCCutScenes.GetCutScenes(WarFieldEventType.Win);
				}
			}
			
			if (cutScenes == null || cutScenes.Count == 0)
			{
				yield return new WaitForSeconds(0.5f);
			}
			else
			{
				bool isCutSceneDone = false;
				this.WarFieldController.PlayCutScene(cutScenes, delegate()
				{
					isCutSceneDone = true;
				});
				while (!isCutSceneDone)
				{
					yield return null;
				}
			}

			// The retire sound plays after the pause, since cut scenes are chosen only for a win.
			if (playRetireCutIn && seName != null)
			{
				Singleton<DeALAudio>.Instance.Play("WarField3DSE", seName, null);
			}

			this.WarField.FinalizeCommandDispatcher();

			UserNPCWarFieldSessionData userNPCWarFieldSessionDao = (UserNPCWarFieldSessionData)HeapManager.Get(typeof(UserNPCWarFieldSessionData).ToString());
			List<UserNPCWarFieldSessionDataEntry> sessions = userNPCWarFieldSessionDao != null ? userNPCWarFieldSessionDao.Entries<UserNPCWarFieldSessionDataEntry>() : null;
			if (sessions == null || sessions.Count == 0)
			{
				throw new Exception("UserNPCWarFieldSessionDataEntry not found.");
			}
			// Only the first entry is used, and every entry is removed below.
			UserNPCWarFieldSessionDataEntry session = sessions[0];

			WarFieldResultModel warFieldResultModel = new WarFieldResultModelBuilder().BuildBySession(session);

			Scenes scene = Scenes.WarFieldResult;
			string transitionPrefab = "FakeAdditionalSceneTransition";

			// Win is called only for a session that has finished and has no finish status set yet.
			if (session.Result == UserNPCWarFieldSessionDataEntry.ResultType.Finished &&
				session.FinishStatus == UserNPCWarFieldSessionDataEntry.FinishStatusType.None)
			{
				warFieldResultModel.Win();
			}

			{
				// This block runs unconditionally, so the result scene and transition chosen above
				// are replaced, and the return always goes to the NPC war field with no transition
				// prefab.
				scene = Scenes.NpcWarField;
				transitionPrefab = string.Empty;

				if (session != null)
				{
					session.FinishStatus = UserNPCWarFieldSessionDataEntry.FinishStatusType.Confirm;
					// The predicate accepts every entry, so the DAO is emptied after the first
					// entry has been marked Confirm.
					userNPCWarFieldSessionDao.RemoveMatchedEntries<UserNPCWarFieldSessionDataEntry>((UserNPCWarFieldSessionDataEntry entry) => {
						return true;
					});
				}
			}

			Action onFinalize = delegate()
			{
				this.WarFieldController.StartCoroutine(this.SwitchScene(scene, transitionPrefab));
			};

			// The scene switch starts before the save flush and runs alongside it. This coroutine
			// waits only for the flush to end; a failed flush is reported by the transaction's
			// own error path.
			onFinalize();
			IWaitObject waitObject = HeapManager.UpdateDirtyDao(false, null, true);
			while (!waitObject.IsDone)
			{
				yield return null;
			}

			yield break;
		}

		
		/// <summary>
		/// Stops the BGM and waits while isPlayingCutIn is set. It then retries the switch up to 50
		/// times, pausing 0.2 seconds through Wait between tries.
		/// </summary>
		private IEnumerator SwitchScene(Scenes scene, string transitionPrefab)
		{
			NPCWarFieldRoot warFieldRoot = this.WarFieldController.GetComponent<NPCWarFieldRoot>();
			warFieldRoot.StopBgm();
			while (this.isPlayingCutIn)
			{
				yield return null;
			}

			int tryCount = 0;
			while (!SceneSwitcher.SwitchScene(scene, null, transitionPrefab))
			{
				tryCount++;
				if (tryCount >= 50)
				{
					throw new Exception("SceneSwitcher.SwitchScene failed.");
				}

				bool isDone = false;
				this.WarFieldController.StartCoroutine(this.Wait(0.2f, delegate
				{
					isDone = true;
				}));

				while (!isDone)
				{
					yield return null;
				}
			}

			yield break;
		}

		/// <summary>
		/// Runs on the controller and calls back after the delay, so SwitchScene can poll a flag
		/// instead of yielding the wait itself.
		/// </summary>
		private IEnumerator Wait(float time, Action callback)
		{
			yield return new WaitForSeconds(time);
			callback();
		}

		private void ShowErrorDialog(Action onClickOk)
		{
			// Opens an OK alert with the default error text and a return-to-title label over a
			// gray mask; onClickOk runs when OK is pressed.
			var dialog = Common.UI.AlertDialog.OpenOk(null, Text.Get("error.default_error_message"), Text.Get("error.return_to_title"), onClickOk);
			dialog.GrayMask = true;
		}
		private bool isPlayingCutIn;
	}
}
