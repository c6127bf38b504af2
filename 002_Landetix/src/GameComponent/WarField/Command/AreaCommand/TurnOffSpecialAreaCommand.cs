/*
 * Coroutine command that switches off the special area of its Area. It finds or creates the area's
 * SpecialAreaController, starts a vanish particle, calls TurnOff and waits for its callback, then
 * destroys the SpecialAreaController component.
 */
using TeldaRel;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.WarField.Command.AreaCommand
{
	/// <summary>
	/// 任意アクションが可能なエリアに関するコマンド
	/// </summary>
	public class TurnOffSpecialAreaCommand : AreaCommandBase
	{

		public TurnOffSpecialAreaCommand () {
		}

		public override IEnumerator Execute () {

			AreaController areaController = WarFieldController.GetAreaControllerByAreaID(Area.ID);
			SpecialAreaController specialAreaController = areaController.GetComponent<SpecialAreaController>();
			if (specialAreaController == null) {
				specialAreaController = areaController.gameObject.AddComponent<SpecialAreaController>();
				specialAreaController.Initialize(
					areaController,
					WarFieldController.UIRootController
				);
			}
			
			
			AreaController ac = WarFieldController.GetAreaControllerByAreaID (Area.ID);
			
			string effectPrefabPath = "Prefabs/WarField/Effects/fx_exclamation_vanish01";
			GameObject effectPrefab = ParticlePrefabManager.LoadPrefab (effectPrefabPath);
			
			// Started on WarFieldController and not awaited, so the particle plays while TurnOff
			// runs.
			WarFieldController.StartCoroutine (ac.PlayParticle (effectPrefab));
			
			bool waiting = true;
			specialAreaController.TurnOff(() => {
				waiting = false;
			});
			while (waiting) {yield return null;}
			// Removes only the component, not the area object; a later special-area command finds
			// none and adds a new one.
			Object.Destroy(specialAreaController);
		}
	}
}
