/*
 * Starts a round on the war field. It shows the round UI buttons in a disabled state and resumes
 * auto play on the status bar when the user is auto. On round 1 only, it optionally shows a
 * weather-change dialog and plays the Start cut scenes plus any initial cut scene from the
 * WarFieldChain. It then plays the "StartWarField" cut-in with a sound and destroys the cut-in
 * when done. Every round ends by animating the remaining-round display. Each step waits on a
 * callback-driven flag before the next starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Controller.Chain;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.Model.CutScene;
using Landetix.Model.WarField;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Command
{
	public class BeginRoundCommand : CommandBase
	{
		public BeginRoundCommand()
		{
		}

		public override IEnumerator Execute()
		{
			if (this.WarField.GetPlayerBySide(Model.Side.User).IsAuto) {
				WarFieldController.UIRootController.StatusBarController.StartAuto(null);
			}
			WarFieldController.UIRootController.ShowAutoMenuButton(null);
			WarFieldController.UIRootController.ShowHud(null);
			WarFieldController.UIRootController.ShowButtons(null);
			WarFieldController.UIRootController.DisableButtons();
			bool isDone = false;
			if (this.WarField.CurrentRound == 1u) {
				isDone = false;
				List<ICutScene> cutScenes = this.WarField.GetCutScenes(WarFieldEventType.Start, null);
				WarFieldChain chain = WarFieldController.gameObject.GetComponent<WarFieldChain>();
				if (chain != null) {
					// The weather dialog finishes before the cut scenes start, and the chain's
					// initial cut scene is appended after the Start event scenes.
					yield return WarFieldController.StartCoroutine(this.ShowWeatherChangeDialogRoutine(chain));
					ICutScene initialCutScene = chain.GetInitialCutScene();
					if (initialCutScene != null) {
						cutScenes.Add(initialCutScene);
					}
				}
				WarFieldController.PlayCutScene(cutScenes, delegate()
				{
					isDone = true;
				});
				while (!isDone) {
					yield return null;
				}
				GameObject cutInPrefab = Resources.Load<GameObject>("Prefabs/WarField/CutIn/StartWarField");
				GameObject curInGameObject = NGUITools.AddChild(WarFieldController.GetComponentInChildren<UIRoot>().gameObject, cutInPrefab);
				StartCutInController cutInController = curInGameObject.GetComponent<StartCutInController>();
				cutInController.Initialize(false);
				isDone = false;
				cutInController.Play(delegate()
				{
					isDone = true;
				});
				// The sound starts 0.46666667 s into the cut-in while it is still playing; the
				// cut-in object is destroyed only after Play's callback.
				yield return new WaitForSeconds(0.46666667f);
				TeldaRel.Singleton<DeALAudio>.Instance.Play("Common3DSE", "Horagai", null);
				while (!isDone) {
					yield return null;
				}
				UnityEngine.Object.Destroy(curInGameObject);
			}
			isDone = false;
			// Runs every round, including round 1 after its intro, and waits for the round display
			// update to complete.
			WarFieldController.UIRootController.UpdateRound(this.WarField.RemainingRound, delegate()
			{
				isDone = true;
			});
			while (!isDone) {
				yield return null;
			}
			yield break;
		}

		/// <summary>
		/// Shows the weather-change dialog only when rain starts or stops between the chain's
		/// LastWeather and the current weather. A LastWeather of 0 counts as 1. For example, last 0
		/// becomes 1, and a current 3 shows the dialog. Last 3 with current 3, or last 1 with
		/// current 2, shows nothing.
		/// </summary>
		private IEnumerator ShowWeatherChangeDialogRoutine(WarFieldChain chain)
		{
			byte beforeWeather = chain.LastWeather;
			if (beforeWeather == 0) {
				beforeWeather = 1;
			}
			byte afterWeather = this.WarField.Weather;
			byte rainyWeather = 3;
			bool shouldShow = false;
			if (beforeWeather == rainyWeather && afterWeather != rainyWeather) {
				shouldShow = true;
			}
			if (beforeWeather != rainyWeather && afterWeather == rainyWeather) {
				shouldShow = true;
			}
			if (!shouldShow) {
				yield break;
			}
			GameObject dialogPrefab = Resources.Load<GameObject>("Prefabs/WarField/Chain/WeatherChange");
			GameObject uiRootGO = WarFieldController.GetComponentInChildren<UIRoot>().gameObject;
			GameObject dialogGO = NGUITools.AddChild(uiRootGO, dialogPrefab);
			WeatherChangeDialogController weatherChangeDialogController = dialogGO.GetComponent<WeatherChangeDialogController>();
			weatherChangeDialogController.Initialize(beforeWeather, afterWeather);
			// Anchors the dialog to the UI root and updates anchors immediately so it is laid out
			// before it is shown.
			UIRect rect = weatherChangeDialogController.GetComponent<UIRect>();
			rect.SetAnchor(uiRootGO.transform);
			rect.UpdateAnchors();
			weatherChangeDialogController.ShowBackgroundOnShow = true;
			weatherChangeDialogController.HideBackgroundOnHide = true;
			bool waitingDialog = true;
			// The close callback destroys the dialog object and releases the wait loop.
			weatherChangeDialogController.Show(delegate()
			{
				UnityEngine.Object.Destroy(weatherChangeDialogController.gameObject);
				weatherChangeDialogController = null;
				waitingDialog = false;
			}, null);
			while (waitingDialog) {
				yield return null;
			}
			yield break;
		}
	}
}
