/*
 * Plays the StartBattle cut scenes before a battle. It first looks for scenes tied to the
 * defending unit's enemy unit ID and, if none are found, for scenes tied to the attacking unit's.
 * Only NonUserBase units are looked up. When scenes are found, it stops the background character
 * talk and waits for that to finish, unlocks input, then plays the scenes and waits for them to
 * end; otherwise it finishes at once.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.NPCWarField.Controller;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.NPCWarField.Model.Unit;
using Landetix.Model.CutScene;
using Landetix.Model.WarField;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Command
{
	public class BeginBattleCommand : CommandBase
	{
		public override IEnumerator Execute()
		{
			IWarField warField = WarField;
			
			List<ICutScene> cutScenes = null;
			WarFieldEventType eventType = WarFieldEventType.StartBattle;
			
			NonUserBase defendingNonUserBase = warField.DefendingUnit as NonUserBase;
			if (defendingNonUserBase != null)
			{
				cutScenes = warField.NPCCutScenes.GetCutScenes(eventType, 
				 eventMaster => {
					return eventMaster.WarFieldEnemyUnitID == defendingNonUserBase.EnemeyUnitID;
				});
			}
			
			// The attacker is used only as a fallback, so scenes matching the defender take
			// precedence.
			if (cutScenes == null || cutScenes.Count == 0)
			{
				NonUserBase attackingNonUserBase = warField.AttackingUnit as NonUserBase;
				if (attackingNonUserBase != null)
				{
				cutScenes = warField.NPCCutScenes.GetCutScenes(eventType,  
				 eventMaster => {
					return eventMaster.WarFieldEnemyUnitID == attackingNonUserBase.EnemeyUnitID;
				});
				}
			}

			if (cutScenes != null && cutScenes.Count > 0)
			{
				bool isStoppingTalk = true;		
				// The talk must report that it has stopped before input is unlocked and the cut
				// scene starts.
				WarFieldController.GetComponent<BackgroundCharacterTalkController>().Stop(() => isStoppingTalk = false);
				while(isStoppingTalk){
					yield return null;						
				}
				
				WarFieldController.UIRootController.UnlockInput();
			
				bool isPlayingCutScene = true;
				WarFieldController.PlayCutScene(cutScenes, () => isPlayingCutScene = false);
				while (isPlayingCutScene)
				{
					yield return null;
				}
			}			
		}
	}
}
