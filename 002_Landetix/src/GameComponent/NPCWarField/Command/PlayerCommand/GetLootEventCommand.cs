/*
 * Plays the get-loot cut scenes for the war field event the player is handling, and holds the
 * command until they finish.
 */
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Transaction;
using TeldaRel.Localize;
using TeldaRel.DeAL;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model;
using Landetix.Model.Battle;
using Landetix.Model.CutScene;
using Landetix.Model.Event;
using Landetix.Model.WarField;
using Landetix.Model.WarField.Loot;
using InnerModel = Landetix.GameComponent.NPCWarField.Model;
using Dn = Landetix.GameComponent.Common.UI.AlertDialog;

namespace Landetix.GameComponent.NPCWarField.Command.PlayerCommand
{
	public class GetLootEventCommand : PlayerCommandBase
	{
		public GetLootEventCommand()
		{
		}

		public override IEnumerator Execute()
		{
			IPlayer player = this.Player;
			WarFieldEventMasterEntry handlingEventMaster = player.HandlingWarFieldEventMaster;
		
			bool isDone = false;

		
			// Only cut scenes whose event master ID equals the handled event's ID are passed on.
			// PlayCutScene signals the end through its callback, which the loop below polls each
			// frame.
			List<ICutScene> cutScenes = this.WarField.NPCCutScenes.GetCutScenes(WarFieldEventType.GetLoot, (WarFieldEventMasterEntry eventMaster) =>
			{
				return eventMaster.ID == handlingEventMaster.ID;
			});

			WarFieldController.PlayCutScene(cutScenes, delegate()
			{
				isDone = true;
			});

			while (!isDone)
			{
				yield return null;
			}

			yield break;
		}
	}
}
