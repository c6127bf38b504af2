/*
 * Before a battle starts, looks up StartBattle cut scenes tied to the enemy unit and plays them.
 * The defender is checked first. The attacker is checked only if the defender is not a NonUserBase
 * or matched no scenes. If any scenes are found, background character talk is stopped and waited
 * for, then the scenes are played and their completion awaited.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Unit;
using Landetix.Model.CutScene;
using Landetix.Model.WarField;

namespace Landetix.GameComponent.WarField.Command
{
	public class BeginBattleCommand : CommandBase
	{
		public BeginBattleCommand()
		{
		}

		public override IEnumerator Execute()
		{
			IWarField warField = this.WarField;
			List<ICutScene> cutScenes = null;
			WarFieldEventType eventType = WarFieldEventType.StartBattle;
			NonUserBase ndefendingUnit = warField.DefendingUnit as NonUserBase;
			if (ndefendingUnit != null) {
				cutScenes = warField.GetCutScenes(eventType, delegate(Dao.MasterData.WarFieldEventMasterEntry eventMaster)
				{
					bool result;
					// Keeps only event entries whose WarFieldEnemyUnitID equals this unit's
					// EnemeyUnitID.
					if (eventMaster.WarFieldEnemyUnitID == ndefendingUnit.EnemeyUnitID) {
						result = true;
					} else {
						result = false;
					}
					return result;
				});
			}
			if (cutScenes == null || cutScenes.Count == 0) {
				NonUserBase nattackingUnit = warField.AttackingUnit as NonUserBase;
				if (nattackingUnit != null) {
					cutScenes = warField.GetCutScenes(eventType, delegate(Dao.MasterData.WarFieldEventMasterEntry eventMaster)
					{
						bool result;
						if (eventMaster.WarFieldEnemyUnitID == nattackingUnit.EnemeyUnitID) {
							result = true;
						} else {
							result = false;
						}
						return result;
					});
				}
			}
			// With no matching scenes the command finishes at once, leaving background talk
			// running.
			if (cutScenes != null && cutScenes.Count > 0) {
				bool isStoppingTalk = true;
				WarFieldController.GetComponent<BackgroundCharacterTalkController>().Stop(delegate()
				{
					isStoppingTalk = false;
				});
				while (isStoppingTalk) {
					yield return null;
				}
				bool isPlayingCutScene = true;
				WarFieldController.PlayCutScene(cutScenes, delegate()
				{
					isPlayingCutScene = false;
				});
				while (isPlayingCutScene) {
					yield return null;
				}
			}
			yield break;
		}
	}
}
