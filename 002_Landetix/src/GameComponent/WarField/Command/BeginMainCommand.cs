/*
 * Runs the opening sequence of the war field's main phase. It sets up audio and, when
 * ShouldPlayBgm allows it, starts the weather-dependent BGM. It then fades in while the intro
 * camera zooms and areas and units appear. Next it turns on special areas and shrinks their icons
 * where units stand. Finally it starts auto or manual unit action and enables the HUD and low-life
 * alert. Each stage polls flags or counters set by callbacks, so the stages run strictly in that
 * order. The "WarField.BattleResult" heap entry left by a battle scene decides whether the BGM
 * plays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Tutorial;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Battle;
using Landetix.GameComponent.WarField.Model.Unit;
using Landetix.Model.Battle;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Command
{
	public class BeginMainCommand : CommandBase
	{
		public BeginMainCommand()
		{
		}

		public override IEnumerator Execute()
		{
			object battleResultObject = TeldaRel.Transaction.HeapManager.Get("WarField.BattleResult");
			bool shouldPlayBgm = this.ShouldPlayBgm(this.WarField, battleResultObject);
			WarFieldAudioController audioController = WarFieldController.GetComponent<WarFieldAudioController>();
			audioController.Initialize(this.WarField.ID, this.WarField.Scenario.HasTimeLimitation(), this.WarField.Weather);
			if (shouldPlayBgm) {
				bool waitingBgm = true;
				string seBankName = "WarField3DSE";
				// Weather value 3 selects the "Rainy" event; any other value selects "Sunny".
				string seEventName = (this.WarField.Weather != 3) ? "Sunny" : "Rainy";
				audioController.PlayBgm(seBankName, seEventName, delegate()
				{
					waitingBgm = false;
				});
				// Blocks until the BGM callback fires, so the fade and camera intro start only
				// after the BGM does.
				while (waitingBgm) {
					yield return null;
				}
			}
			SceneFadeController sceneFadeContoller = WarFieldController.GetComponentInChildren<SceneFadeController>();
			// Creates the intro camera animator under the controller and drives both the main
			// camera and the "TerrainCamera" child from InitialCameraSize to CameraSize; it is
			// destroyed once the zoom and appearances finish.
			GameObject cameraAnimatorPrefab = Resources.Load<GameObject>("Prefabs/WarField/IntroductionCameraAnimation");
			GameObject cameraAnimator = UnityEngine.Object.Instantiate<GameObject>(cameraAnimatorPrefab);
			cameraAnimator.transform.parent = WarFieldController.transform;
			IntroductionCameraAnimationController cameraAnimationController = cameraAnimator.GetComponent<IntroductionCameraAnimationController>();
			List<Camera> cameras = new List<Camera>
			{
				Camera.main,
				WarFieldController.transform.FindChild("TerrainCamera").GetComponent<Camera>()
			};
			cameraAnimationController.Initialize(cameras, WarFieldController.InitialCameraSize, WarFieldController.CameraSize);
			cameraAnimationController.PrepareZoom();
			bool fading = true;
			WarFieldController.StartCoroutine(sceneFadeContoller.FadeIn(delegate()
			{
				fading = false;
			}));
			// Staggers the intro: the fade starts, the zoom starts 0.2 s later, and the areas
			// start appearing 0.5 s after that, all running together.
			yield return new WaitForSeconds(0.2f);
			bool playingStartCloud = false;
			bool zooming = true;
			cameraAnimationController.Zoom(delegate()
			{
				zooming = false;
			});
			yield return new WaitForSeconds(0.5f);
			bool appearingAreas = true;
			WarFieldController.StartCoroutine(WarFieldController.AppearAreasQuickly(delegate()
			{
				appearingAreas = false;
			}));
			// Units appear only after the areas have appeared and the fade has finished; the zoom
			// may still be running.
			while (appearingAreas || fading) {
				yield return null;
			}
			bool appearingUnits = true;
			WarFieldController.StartCoroutine(WarFieldController.AppearUnits(0f, delegate()
			{
				appearingUnits = false;
			}));
			while (appearingUnits || zooming || playingStartCloud) {
				yield return null;
			}
			UnityEngine.Object.Destroy(cameraAnimator);
			int waitSpecialAreaCount = 0;
			List<SpecialAreaController> staySpecialAreaControllers = new List<SpecialAreaController>();
			this.WarField.Areas.ForEach(delegate(IArea area)
			{
				// Areas whose SpecialAreaType is 0 are skipped. A SpecialAreaController is added
				// and initialized on the area's game object only if one is not already there.
				if (area.SpecialAreaType == 0u) {
					return;
				}
				AreaController areaController = WarFieldController.GetAreaControllerByAreaID(area.ID);
				SpecialAreaController specialAreaController = areaController.GetComponent<SpecialAreaController>();
				if (specialAreaController == null) {
					specialAreaController = areaController.gameObject.AddComponent<SpecialAreaController>();
					specialAreaController.Initialize(areaController, WarFieldController.UIRootController);
				}
				waitSpecialAreaCount++;
				specialAreaController.TurnOn(delegate()
				{
					waitSpecialAreaCount--;
				});
				// Areas that currently hold units are remembered so their icons can be decreased
				// after every special area has turned on.
				if (area.CurrentUnits.Count > 0) {
					staySpecialAreaControllers.Add(specialAreaController);
				}
			});
			while (waitSpecialAreaCount > 0) {
				yield return null;
			}
			int waitStaySpecialAreaCount = 0;
			// Icon decreases start together, and the counter holds the command until every
			// callback has fired.
			staySpecialAreaControllers.ForEach(delegate(SpecialAreaController specialAreaController)
			{
				waitStaySpecialAreaCount++;
				specialAreaController.DecreaseIcon(delegate()
				{
					waitStaySpecialAreaCount--;
				});
			});
			while (waitStaySpecialAreaCount > 0) {
				yield return null;
			}
			// The user player's IsAuto decides whether the status bar starts auto play or begins
			// manual unit action.
			if (this.WarField.GetPlayerBySide(Model.Side.User).IsAuto) {
				WarFieldController.UIRootController.StatusBarController.StartAuto(null);
			} else {
				WarFieldController.UIRootController.StatusBarController.BeginUnitAction(null);
			}
			// The HUD is shown only when a ScoreController exists.
			if (WarFieldController.UIRootController.ScoreController != null) {
				WarFieldController.UIRootController.ShowHud(null);
			}
			WarFieldController.UIRootController.EnableLowLifeAlert(true);
			TouchGuardManager.UnguardAllIfNecessary("WarFieldUI");
			yield break;
		}

		/// <summary>
		/// Decides whether the BGM should play, based on the user's units on areas and, after a
		/// battle, whether the user's side survived it. With no current battle it plays if at least
		/// one user unit is on an area. With more than one unit it always plays. With one or none,
		/// it checks the user side's characters: first from the heap BattleResult, else from the
		/// battle's own result. It returns false only when every listed character has CurrentLife
		/// 0. For example, one unit left whose three result characters all have life 0 gives false.
		/// It returns true when neither side of the battle is the user's.
		/// </summary>
		private bool ShouldPlayBgm(IWarField warField, object battleResultObject)
		{
			Model.Battle.Battle battle = warField.CurrentBattle;
			int alivePlayerCount = warField.GetPlayerBySide(Model.Side.User).Deck.UnitsOnAnyArea().Count;
			if (battle == null) {
				return alivePlayerCount != 0;
			}
			if (alivePlayerCount > 1) {
				return true;
			}
			if (battleResultObject != null) {
				BattleResult result = battleResultObject as BattleResult;
				List<CharacterData> characterDataList = null;
				if (battle.AttackingUnit.Side == Model.Side.User) {
					characterDataList = result.AttackingUnitCharacters;
				} else if (battle.DefendingUnit.Side == Model.Side.User) {
					characterDataList = result.DefendingUnitCharacters;
				}
				if (characterDataList == null) {
					return true;
				}
				CharacterData aliveCharacterData = characterDataList.Find((CharacterData characterData) => characterData.CurrentLife != 0u);
				if (aliveCharacterData == null) {
					return false;
				}
			} else {
				List<Model.Battle.Battle.ResultCharacterValueObject> resultCharacterValueObjectList = null;
				Model.Battle.Battle.ResultVelueObject resultVelueObject = battle.BattleResult;
				if (resultVelueObject != null) {
					if (battle.AttackingUnit.Side == Model.Side.User) {
						resultCharacterValueObjectList = battle.BattleResult.AttackingUnitCharacters;
					} else if (battle.DefendingUnit.Side == Model.Side.User) {
						resultCharacterValueObjectList = battle.BattleResult.DefendingUnitCharacters;
					}
				}
				if (resultCharacterValueObjectList == null) {
					return true;
				}
				Model.Battle.Battle.ResultCharacterValueObject resultCharacterValueObject = resultCharacterValueObjectList.Find((Model.Battle.Battle.ResultCharacterValueObject resultCharacter) => resultCharacter.CurrentLife != 0u);
				if (resultCharacterValueObject == null) {
					return false;
				}
			}
			return true;
		}
	}
}
