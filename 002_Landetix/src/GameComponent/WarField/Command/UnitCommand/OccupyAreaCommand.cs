/*
 * Plays the occupation effect for the area the unit now holds and waits one frame. For a user-side
 * unit it plays the Talk cut scenes linked to that area, after stopping the background talk.
 * Finally it refreshes the score if the score display is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Controller.Chain;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Player;
using Landetix.Model.CutScene;
using Landetix.Model.WarField;

namespace Landetix.GameComponent.WarField.Command.UnitCommand {
	/// <summary>
	/// Unit の Area 占領が完了した。
	/// </summary>
	public class OccupyAreaCommand : UnitCommandBase {
		public OccupyAreaCommand() {
		}
		
		public override IEnumerator Execute() {
			var unit = Unit;
			var targetAreaController = WarFieldController.GetAreaControllerByAreaID(unit.CurrentArea.ID);

			targetAreaController.PlayOccupationEffect();
			yield return null;

			// Cut scenes are considered only for the user's side. The null check on the area
			// guards the lookup below.
			if (unit.Side == Side.User && unit.CurrentArea != null) {
				var cutScenes = WarField.GetCutScenes(WarFieldEventType.Talk, eventMaster => eventMaster.WarFieldAreaIDs.Find(areaID => areaID == unit.CurrentArea.ID) != 0);

				if(cutScenes.Count > 0){
					bool isStoppingTalk = true;
					WarFieldController.GetComponent<BackgroundCharacterTalkController>().Stop(delegate{
						isStoppingTalk = false;
					});
					while(isStoppingTalk){
						yield return null;
					}

					bool isPlayingCutScene = true;
					WarFieldController.PlayCutScene(cutScenes, delegate{
						isPlayingCutScene = false;
					});
					while(isPlayingCutScene){
						yield return null;
					}
				}
			}
			
			// The score is refreshed for every side, but only when a ScoreController child exists
			// and is active.
			var scoreController = WarFieldController.GetComponentInChildren<ScoreController>();
			if (scoreController != null && scoreController.gameObject.activeSelf) {
				scoreController.UpdateScore();
			}
		}
	}
}
