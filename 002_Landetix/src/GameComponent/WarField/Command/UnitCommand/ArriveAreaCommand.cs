/*
 * Plays the arrival effect for a unit that has reached an area, waiting one frame after it. For a
 * user-side unit, it then plays any Talk cut scenes whose area list contains that area, first
 * stopping the background talk and waiting for both steps to report completion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TeldaRel; 

using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model.Player;
using Landetix.Model.WarField;
using Landetix.Model.CutScene;

namespace Landetix.GameComponent.WarField.Command.UnitCommand {
	/// <summary>
	/// Unit が別の Area に到着した。
	/// </summary>
	public class ArriveAreaCommand : UnitCommandBase {
		public ArriveAreaCommand() {
		}
		
		public override IEnumerator Execute() {
			var unit = Unit;
			var targetAreaController = WarFieldController.GetAreaControllerByAreaID(unit.CurrentArea.ID);
			
			// The hit sound plays only when the unit's last area and current area are the same
			// object.
			if (unit.LastArea == unit.CurrentArea) {
				DeALAudio.Instance.Play("BattleActionHitSE", "SpearHit_Finish");
			}

			targetAreaController.PlayArrivalEffect();
			yield return null;

			if (unit.Side == Side.User && unit.CurrentArea != null) {
				// The filter keeps an event when Find returns something other than zero, its
				// result when no ID matches, so it selects events listing the current area.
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
		}
	}
}
