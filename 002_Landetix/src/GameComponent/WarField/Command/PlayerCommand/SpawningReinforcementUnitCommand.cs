/*
 * Plays the arrival of the player's pending reinforcement unit. If an event is being handled, its
 * cut scenes play first once the background talk has stopped, and for event type 501 the player's
 * disappeared unit is removed on screen. The unit is then spawned. An appearance particle and
 * sound, chosen by rarity, event and side, are fired without waiting, and the command then waits
 * for the unit's appear animation and status icon alignment.
 */
using System.Collections;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;
using Landetix.Model.CutScene;
using Landetix.Model.WarField;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Command.PlayerCommand
{
	public class SpawningReinforcementUnitCommand : PlayerCommandBase
	{
		public override IEnumerator Execute()
		{
			// Uses the command's subject rather than asking the war field for the current player.
			IPlayer player = Player;
			if (player.SpawningReinforcementUnit == null) {
				yield break;
			}

			IUnit unit = player.SpawningReinforcementUnit;
			var handlingEventMaster = player.HandlingWarFieldEventMaster;
			var warFieldController = WarFieldController;
			if (handlingEventMaster != null) {
				if (handlingEventMaster.CutSceneID > 0){
					// Selects cut scenes of the event's type whose cut scene ID matches the
					// handled event's.
					var cutScenes = WarField.GetCutScenes(
						(WarFieldEventType) handlingEventMaster.Type,
						eventMaster => eventMaster.CutSceneID == handlingEventMaster.CutSceneID);
					if (cutScenes.Count > 0) {
						var bkCharacterTalkController = warFieldController.GetComponent<BackgroundCharacterTalkController>();
						var isStoppingTalk = true;
						bkCharacterTalkController.Stop(() => {
							isStoppingTalk = false;
						});
						// The background talk finishes stopping before any cut scene starts.
						while (isStoppingTalk) {
							yield return null;
						}

						var isPlayingCutScene = true;
						warFieldController.PlayCutScene(cutScenes, () => {
							isPlayingCutScene = false;
						});
						while (isPlayingCutScene) {
							yield return null;
						}
					}
				}

				if (handlingEventMaster.Type == 501)
				{
					var disappearUnit = player.DisappearedUnit;
					var disappearUnitController = warFieldController.GetUnitControllerByUnit(disappearUnit);
					var isDone = false;
					disappearUnitController.Disappear(() => {
						isDone = true;
					});
					while (!isDone) {
						yield return null;
					}
				}
			}

			var spawning = true;
			warFieldController.StartCoroutine(warFieldController.SpawnUnit(unit, true, () => {
				spawning = false;
			}));
			while (spawning) {
				yield return null;
			}
			
			// The area controller is fetched after spawning and used only to play the particle.
			var ac = warFieldController.GetAreaControllerByAreaID(unit.CurrentArea.ID);
			var effectPrefabPath = "Prefabs/WarField/Effects/fx_corps_appear01";
			var seBank = "WarField3DSE";
			var seEvent = "AppearUnit";
			// Rarity takes precedence over the event. A user-side unit under event type 501 keeps
			// the default effect, and only the rare case changes the sound.
			if (unit.IsRare) {
				effectPrefabPath = "Prefabs/WarField/Effects/fx_corps_treasure_appear01";
				seBank = "BattleUISE";
				seEvent = "ItemDrop";
			} else if (handlingEventMaster != null && handlingEventMaster.Type == 501) {
				if (unit.Side == Side.Enemy) {
					effectPrefabPath = "Prefabs/WarField/Effects/fx_exclamation_red01";
				} else if (unit.Side == Side.Helper) {
					effectPrefabPath = "Prefabs/WarField/Effects/fx_exclamation_green01";
				}
			}
			var effectPrefab = ParticlePrefabManager.LoadPrefab(effectPrefabPath);
			warFieldController.StartCoroutine(ac.PlayParticle(effectPrefab, null));
			
			TeldaRel.Singleton<Landetix.GameComponent.Common.Sound.DeALAudio>.Instance.Play(seBank, seEvent, null);

			var uc = warFieldController.GetUnitControllerByUnit(unit);
			var appearing = true;
			warFieldController.StartCoroutine(uc.Appear(() => {
				appearing = false;
			}));
			// The appear animation gets at least half a second, then the loop waits for it to
			// report done if it is still running.
			yield return new WaitForSeconds(0.5f);
			while (appearing) {
				yield return null;
			}

			var isAligning = true;
			warFieldController.StartCoroutine(uc.AlignStatusIcons(() => {
				isAligning = false;
			}));
			while (isAligning) {
				yield return null;
			}
		}
	}
}
