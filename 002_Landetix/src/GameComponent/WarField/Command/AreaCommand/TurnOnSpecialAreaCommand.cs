/*
 * Coroutine command that switches on the special area of its Area and then hands over to the
 * tutorial. It finds or creates the area's SpecialAreaController, starts an appearance particle
 * without waiting for it, and waits for TurnOn's callback. It then prepares the tutorial director
 * for the area's SpecialAreaType and fires INDIRECT_OCCUR_CVAREA_EVENT, waiting again until the
 * director's callback runs, so the command ends only after that trigger has reported back.
 */
using TeldaRel;
using TeldaRel.Scene;
using TeldaRel.Transaction;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;
using Landetix.Model;
using Landetix.Model.Tutorial;
using Landetix.GameComponent.Tutorial;

namespace Landetix.GameComponent.WarField.Command.AreaCommand
{
	/// <summary>
	/// 任意アクションが可能なエリアに関するコマンド
	/// </summary>
	public class TurnOnSpecialAreaCommand : AreaCommandBase
	{

		public TurnOnSpecialAreaCommand () {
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

			string effectPrefabPath = "Prefabs/WarField/Effects/fx_exclamation_appearance01";
			GameObject effectPrefab = ParticlePrefabManager.LoadPrefab (effectPrefabPath);
			
			WarFieldController.StartCoroutine (ac.PlayParticle (effectPrefab));
			
			bool waiting = true;

			specialAreaController.TurnOn(() => {
				waiting = false;
			});
			while (waiting) {yield return null;}

			TutorialDirector tutDir = Singleton<TutorialDirector>.Instance;
			// Called only after TurnOn has finished, and before the trigger is fired.
			tutDir.PrepareForWarFieldSpecialArea (Area.SpecialAreaType);

			// The flag is reused, so it must be set back to true, because TurnOn's callback
			// already set it to false.
			waiting = true;
			tutDir.TryProgress (TutorialFlowTrigger.INDIRECT_OCCUR_CVAREA_EVENT, () => {
				waiting = false;
			});

			while (waiting) { yield return null; }
		}
	}
}
