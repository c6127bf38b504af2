/*
 * Handles retreating from a battle back to the war field map. It may play the map BGM first, then
 * starts a background job that updates character rarity and helper status. The area's units are
 * shown again while every opponent in the area has its emptied life restored. The session is
 * switched back to war field status with fresh save data. The command then waits for the appear
 * animation, for the job (showing a loading indicator after one second) and for the dimmer, and
 * only then removes the stored battle result.
 */
using System;
using System.Collections;
using Landetix.SceneRoot;
using Landetix.Model;
using Landetix.Model.Battle;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.NPCWarFieldResult;
using Landetix.GameComponent.NPCWarField.Controller;
using Landetix.Dao.PlayerData;
using Landetix.Model.NPCWarField;
using UnityEngine;
using System.Collections.Generic;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.Friend;
using TeldaRel;

namespace Landetix.GameComponent.NPCWarField.Command
{
	using WarField = Landetix.GameComponent.NPCWarField.Model.WarField;

	/// <summary>
	/// 撤退コマンド
	///
	/// ・後続処理あり
	/// </summary>
	public class RetireBattleCommand : CommandBase
	{
		public override IEnumerator Execute()
		{
            var warFieldRoot = WarFieldController.GetComponent<NPCWarFieldRoot>();
            var battleResultObject = TeldaRel.Transaction.HeapManager.Get("NPCWarField.BattleResult");
            var shouldPlayBgm = warFieldRoot.ShouldPlayBgm(WarField, battleResultObject);
            if (shouldPlayBgm) {
                var waitingBgm = true;
                warFieldRoot.PlayBgm("NPCWarFieldBGM", "MapBGM", () => {
                    waitingBgm = false;
                });
                while (waitingBgm) {
                    yield return null;
                }
            }
            var attackingUnit = WarField.AttackingUnit;
            var player = WarField.GetPlayerBySide(attackingUnit.Side);





            var sessionData = new UserNPCWarFieldSessionModelBuilder().Build();
			UserNPCWarFieldSessionDataEntry session;
			// The session is required because its battle status and save data are written further
			// down.
			if (sessionData.HasSession)
			{
				session = sessionData.SessionData;
			}
			else
			{
				throw new Exception("UserNPCWarFieldSessionDataEntry not found.");
			}
			
			var onFinishAreaJob = CreateOnFinishAreaJob(session);

			// The job runs alongside the appear animation and life recovery below; its IsDone is
			// only polled after those steps.
			TeldaRel.JobManager.Run(onFinishAreaJob);
            var opponentUnits = attackingUnit.CurrentArea.GetOpponentAliveUnits(player);
			var defendingUnit = WarField.DefendingUnit;
			var opponentUnitControllers = new List<UnitController>();
			opponentUnits.ForEach(delegate (IUnit opponentUnit) {
				if (opponentUnit != defendingUnit)
				{
					opponentUnitControllers.Add(WarFieldController.GetUnitControllerByUnit(opponentUnit));
				}
			});
			
			var waitAppearing = true;
			WarFieldController.UIRootController.ShowUnitStatusView();
            WarFieldController.UIRootController.ShowAreaFlags();
            StartCoroutine(WarFieldController.AppearUnits(0.0f, () => { waitAppearing = false; }, true));
			
			var allOpponentUnits = attackingUnit.CurrentArea.GetOpponentAllUnits(player);
			// Each opponent's recovery is awaited in turn before that unit is added back to the
			// area; the area is sorted once after all have been added.
			foreach (var unit in allOpponentUnits)
			{
				yield return StartCoroutine(unit.RecoverEmptyLife(false, true, true));
				attackingUnit.CurrentArea.AddUnit(unit);
			}
			attackingUnit.CurrentArea.SortUnits();
			
			session.BattleStatus = UserNPCWarFieldSessionDataEntry.BattleStatusType.WarField;
			// Save data is taken only after the opponents have been recovered and re-added to the
			// area.
			session.SaveData = WarField.ToSaveData();
			
			player.RecoverEmptyLife(attackingUnit);
			
			while (waitAppearing)
			{
				yield return null;
			}

			var waitJobStartTime = Time.time;
			LoadingIndicator loadingIndicator = null;
			while (true)
			{
				if (onFinishAreaJob.IsDone)
				{
					break;
				}
				
				// The indicator opens at most once, and only if the job is still running more than
				// 1.0 s after the wait began; e.g. a job that ends after 0.5 s shows no indicator.
				if (loadingIndicator == null && Time.time > waitJobStartTime + 1.0f)
				{
					loadingIndicator = LoadingIndicator.Open(null, false);
				}

				yield return null;
			}
			if (loadingIndicator != null)
			{
				loadingIndicator.Close();
			}
		var uiRootController = WarFieldController.UIRootController;
		var waitForHideDimmer = true;
		if (uiRootController != null)
		{
			uiRootController.HideDimmer(() =>
				{
					waitForHideDimmer = false;
				});
		}
		while (waitForHideDimmer)
		{
			yield return null;
		}
			
		// 撤退後は戦闘情報を削除
		TeldaRel.Transaction.HeapManager.Remove("NPCWarField.BattleResult");

		// ShutdownEventPlayIfClosed exists on the concrete WarField type aliased above, so the
		// call is guarded by a type test.
		if (WarField is WarField)
		{
			(WarField as WarField).ShutdownEventPlayIfClosed();
		}
		}

		/// <summary>
		/// Builds a serial job in which the character rarity update runs first and the helper
		/// status job second.
		/// </summary>
		private IJob CreateOnFinishAreaJob(UserNPCWarFieldSessionDataEntry session)
		{
			var job = new SerializeJob("OnFinishArea");
			job.AddJob(new Job(() => new CharacterRarityUpdater().UpdateCharacterRarity(), "UpdateCharacterRarity"));
			var updateHelperStatusJob = new UpdateHelperJobCreator().Create();
			job.AddJob(updateHelperStatusJob);
			return job;
		}
	}
}
