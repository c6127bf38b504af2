/*
 * Runs the start of a battle for the attacking unit. It hides the buttons and waits for the unit's
 * appear animation if the unit has not appeared yet. If no ready-for-battle dialog exists, it
 * opens one chosen from the stored session and unlocks input only after that finishes; otherwise
 * it just unlocks input. A session whose battle status is None opens the ready dialog. Any other
 * status either resumes the battle directly, when battle power was already spent, or opens the
 * battle dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.NPCWarField.Controller;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.NPCWarField.Model.Unit;
using Landetix.Model.Deck;
using Landetix.Model.NPCWarField;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Command
{
	public class BattleCommand : CommandBase
	{
		public override IEnumerator Execute()
		{
			WarFieldController.UIRootController.HideButtons();

			// Counts appear animations still running; the callback passed to AppearAttackingUnit
			// decrements it, and the loop below yields frames until it reaches zero.
			int waitCount = 0;
			
			IUnit unit = WarFieldController.WarField.AttackingUnit;
			UnitController uc = WarFieldController.GetUnitControllerByUnit(unit);
			if (!uc.HasAppeared)
			{
				waitCount++;
				WarFieldController.StartCoroutine(uc.AppearAttackingUnit(() => { waitCount--; }));
			}
						
			while (waitCount > 0)
			{
				yield return null;
			}
			
			// An existing ready dialog means one is already showing, so no second dialog is
			// created.
			NPCReadyForBattleDialog dialog = FindObjectOfType<NPCReadyForBattleDialog>();
			if (dialog == null)
			{
				// Unlocking input is passed as the callback, so input stays locked until
				// OpenDialog has finished all of its steps.
				yield return StartCoroutine(OpenDialog(() => WarFieldController.UIRootController.UnlockInput()));	
			}
			else
			{
				WarFieldController.UIRootController.UnlockInput();
			}
			
		}
		
		/// <summary>
		/// 他のダイアログが開くまでbackKeyを押させないようにしたいので。
		/// </summary>
		private IEnumerator OpenDialog(Action callback = null)
		{
			//エントリ作りなおしコスト安そうだし。。
			UserNPCWarFieldSessionModel entry = new UserNPCWarFieldSessionModelBuilder().Build();
			// A missing session throws, which ends this coroutine before any dialog or callback
			// runs.
			if (!entry.HasSession)
			{
				throw new Exception ("UserNPCWarFieldSessionDataEntry not found.");
			}

			// Any status other than None counts as a battle already begun; the session entry is
			// passed on so the battle dialog path can inspect the used battle power.
			if (entry.BattleStatus != UserNPCWarFieldSessionDataEntry.BattleStatusType.None)
			{
				yield return StartCoroutine(OpenNPCBattleDialog(entry.BattleDeckID, entry));
			}
			else
			{
				yield return StartCoroutine(OpenNPCReadyForBattleDialog(entry.BattleDeckID));
			}
			
			if (callback != null)
			{
				callback();
			}			
		}
		
		private Type CreateDialog<Type>(string prefabPath) where Type : GameDialogBase
		{
			// Every dialog is created under the parent of the UI root's transform, using the given
			// prefab path.
			return GameDialogFactory.CreateDialog<Type>(WarFieldController.UIRootController.transform.parent.gameObject, prefabPath);
		}
		private void SetDialogParameters(GameObject dialog)
		{
			// The dialog starts at a near-zero scale and on the 2DUI layer before it is opened.
			dialog.transform.localScale = Vector3.one * 1e-12f;
			dialog.gameObject.layer = LayerMask.NameToLayer("2DUI");
		}
		private void ExecuteBattle(int useBP, byte deckID)
		{
			// Keys run from 0 upward, counting only enemy units that are NonUserBase, in alignment
			// order. For example, aligned units [user, enemy A, enemy B] give {0: A's ID, 1: B's
			// ID}. An enemy that is not NonUserBase is skipped and does not use up an index.
			Dictionary<int, uint> enemyUnitIdMap = new Dictionary<int, uint>();
			List<IUnit> alignedUnits = WarFieldController.WarField.NPCAreas.GetAreaByID(WarFieldController.WarField.AttackingUnit.CurrentArea.ID).GetAlignedUnits();
			int i = 0;
			alignedUnits.ForEach(unit => {
				if (unit.Side == WarFieldSide.Enemy)
				{
					NonUserBase nonUserUnit = unit as NonUserBase;
					if (nonUserUnit != null)
					{
						enemyUnitIdMap.Add(i, nonUserUnit.EnemeyUnitID);
						i++;	
					}			
				}
			});
			
			// The deck and the enemy map are set on the war field before ExecuteBattle is called
			// with the battle power.
			WarField.SetCurrentBattleDeck(new UserDeckModelBuilder().BuildByID(deckID));
			WarField.SetEnemyUnitIdMap(enemyUnitIdMap);
			WarField.ExecuteBattle((uint)useBP);
		}

		private IEnumerator OpenNPCBattleDialog(byte deckID, UserNPCWarFieldSessionModel entry)
		{
			// A deck ID of 0 throws before any dialog is built.
			if (deckID == 0)
			{
				throw new Exception ("deckID is 0");
			}
			
			// When the session already records used battle power, the battle is resumed with that
			// amount and no dialog is shown.
			if(entry != null && entry.HasSession && entry.BattleStatus != UserNPCWarFieldSessionDataEntry.BattleStatusType.None && entry.SessionData.UsedBattlePower > 0){
				ExecuteBattle((int)entry.SessionData.UsedBattlePower,deckID);
			}else{
				string prefabPath = "Prefabs/NPCWarField/NPCBattleDialog";
				NPCBattleDialog dialog = CreateDialog<NPCBattleDialog>(prefabPath);
				SetDialogParameters(dialog.gameObject);
				dialog.Initialize(new UserDeckModelBuilder().BuildByID(deckID), WarFieldController);
				dialog.Open();
				// ShutdownEventPlayIfClosed is called only when the war field is the concrete
				// Model.WarField type.
				if (WarField is Model.WarField)
				{
					(WarField as Model.WarField).ShutdownEventPlayIfClosed();
				}
			}
			
			yield return null;	
		}
		private IEnumerator OpenNPCReadyForBattleDialog(byte deckID)
		{
			if (deckID == 0)
			{
				throw new Exception ("deckID is 0");
			}
			
			string prefabPath = "Prefabs/NPCWarField/NPCReadyForBattleDialog";
			NPCReadyForBattleDialog dialog = CreateDialog<NPCReadyForBattleDialog>(prefabPath);
			SetDialogParameters(dialog.gameObject);
			dialog.Initialize(WarFieldController, WarField, new UserDeckModelBuilder().BuildByID(deckID));
			// One frame passes between Initialize and LateOpen.
			yield return null;
			dialog.LateOpen();
			yield return null;
		}
	}
}
