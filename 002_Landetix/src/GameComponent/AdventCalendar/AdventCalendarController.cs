/*
 * Sets up the advent calendar screen. It builds the currently open campaign model, hands it to the
 * map, UI and popup controllers, and wires their callbacks back into this class, which turns them
 * into state machine changes or scene switches. Initialize must run before Open. When no campaign
 * model is built, the UI is hidden and an OK dialog sends the player back to the City scene. The
 * tap handlers act only while the state is WaitInput, so taps during popups, help or cut scenes
 * are dropped. Area events either open a URL or the notification web view directly, or store a
 * target scene on GoToOtherSceneState and switch to that state.
 */
using UnityEngine;
using TeldaRel.Localize;
using TeldaRel.Scene;
using Landetix.Library;
using Landetix.Model.AdventCalendar;

namespace Landetix.GameComponent.AdventCalendar
{
	using AdventCalendar.Map;
	using AdventCalendar.State;
	using AdventCalendar.UI;
	using AdventCalendar.CutScene;
	using AdventCalendar.Popup;
	using Landetix.Model;
	using Landetix.GameComponent.Common;
	using BridaFen.WebViewPlus.Ui;
	using Landetix.GameComponent.Common.UI;
	using Landetix.Library.Resource;
	using WebViewDialog = BridaFen.WebViewPlus.Ui.WebViewDialog;

	public class AdventCalendarController : GameBehaviour
	{
		/// <summary>
		/// Guard and Unguard in Back use this same string, so the pair matches.
		/// </summary>
		private const string TouchGardKey = "AdventCalendarController.TouchGardKey";
		[SerializeField] private Map.AdventCalendarMapController mapController;
		[SerializeField] private UI.AdventCalendarUIController uiController;
		[SerializeField] private CutScene.AdventCalendarCutSceneController cutSecneController;
		[SerializeField] private Popup.AdventCalendarPopupController popupController;
		[SerializeField] private State.AdventCalendarStateController stateController;

		/// <summary>
		/// Null when the builder found no open campaign; Open and SendOpenLog both check for that
		/// before doing anything.
		/// </summary>
		public AdventCampaignModel CampaignModel {get;set;}

		public void Initialize()
		{
			InitializeDebugMenu();
			AdventCalendarModelBuilder builder = new AdventCalendarModelBuilder();
			// The else branch below treats a null result as being outside the campaign period.
			CampaignModel = builder.BuildOpeningAdventCampaign();

			if (CampaignModel != null)
			{
				// MapController
				mapController.Initialze(CampaignModel);
				// Taps on a map area come back through OnShowAreaPopup, which ignores them unless
				// the state is WaitInput.
				mapController.OnShowAreaPopupCallback = OnShowAreaPopup;
		
				// UIController
				uiController.Initialize(CampaignModel);
				uiController.OnShowHelpCallback = OnShowHelp;
				uiController.OnClickNoticeButtonCallback = OnClickNoticeButton;

				// Popup
				popupController.Initialize(CampaignModel);
				// Popups report back through these two callbacks, which drive the PlayCutscene and
				// GoToOtherScene states.
				popupController.OnPlayCutSceneCallback = OnPlayCutScene;
				popupController.OnGoToOtherSceneCallback = OnGoToOtherScene;

				// CutScene
				cutSecneController.Initialize(CachedResourceManager.Instance.ResourceCache);

				// ステートマシン
				stateController.Initialize();
			}
			else
			{

				//UIを表示しない
				uiController.gameObject.SetActive(false);
				//開催期間外の場合はダイアログを出して城下町に戻る
				AlertDialog.OpenOk(transform,
			                   Text.Get("AdventCalendar.shutdown.title"),
			                   Text.Get("AdventCalendar.shutdown.message"), () => 					
				{
					// This runs only once the player presses OK; until then the screen stays with
					// its UI hidden.
					SceneSwitcher.SwitchScene(Scenes.City);
				}, true);
			}
		}
	
		/// <summary>
		/// 外部から初回起動時にstateをコントロールするために使用。
		/// </summary>
		public void Open()
		{
			// When Initialize found no campaign, this does nothing, so neither the state machine
			// opens nor the log is sent.
			if (CampaignModel != null)
			{
				stateController.Open();
				SendOpenLog();
			}
		}

		/// <summary>
		/// Back this instance. 
		/// </summary>
		public void Back()
		{
			// Back is honoured only in WaitInput, so a back press during a popup or cut scene does
			// not leave the screen.
			if(stateController.State == AdventCalendarState.WaitInput)
			{
				TouchGuardManager.Guard(TouchGardKey);
				SceneSwitcher.SwitchScene(Scenes.City);
				TouchGuardManager.Unguard(TouchGardKey);
			}
		}

		/// <summary>
		/// Shows the help.
		/// </summary>
		public void OnShowHelp()
		{
			if(stateController.State == AdventCalendarState.WaitInput)
			{
				stateController.Change(AdventCalendarState.ShowHelp);
			}
		}

		/// <summary>
		/// Goes straight to the Gacha scene with no state change, whichever notice was tapped.
		/// </summary>
		public void OnClickNoticeButton(AdventNoticeModel noticeModel)
		{
			if(stateController.State == AdventCalendarState.WaitInput)
			{
				SceneSwitcher.SwitchScene(Scenes.Gacha);
			}
		}

		/// <summary>
		/// Shows the area popup.
		/// </summary>
		/// <param name="areaModel">Area model.</param>
		public void OnShowAreaPopup(AdventAreaModel areaModel)
		{
			if(stateController.State == AdventCalendarState.WaitInput)
			{
				// The area is stored on the ShowAreaPopup state before the switch, so that state
				// has it when it is entered. If the registered controller is not a
				// ShowAreaPopupState, nothing happens.
				var stateControllerAreaPopup =  stateController.GetStateController(AdventCalendarState.ShowAreaPopup);
				ShowAreaPopupState showAreaPopupState = stateControllerAreaPopup as ShowAreaPopupState;
				if(showAreaPopupState != null)
				{
					showAreaPopupState.SetAreaModel(areaModel);
					stateController.Change(AdventCalendarState.ShowAreaPopup);
				}
			}
		}

		/// <summary>
		/// Plaies the cut scene.
		/// </summary>
		/// <param name="cutSceneModel">Cut scene model.</param>
		public void OnPlayCutScene(AdventCutSceneModel cutSceneModel)
		{
			// Unlike the tap handlers, this has no WaitInput check. The cut scene model is set on
			// the state before Change, just as OnShowAreaPopup does.
			var stateControllerPlayCutScene =  stateController.GetStateController(AdventCalendarState.PlayCutscene);
			PlayCutsceneState playCutSceneState = stateControllerPlayCutScene as PlayCutsceneState;
			if(playCutSceneState != null)
			{
				playCutSceneState.SetCutSceneModel(cutSceneModel);
				stateController.Change(AdventCalendarState.PlayCutscene);
			}
		}

		/// <summary>
		/// シーンを開いた際のログをおくるメソッド
		/// </summary>
		private void SendOpenLog()
		{
			if(CampaignModel != null)
			{
				uint id = CampaignModel.CampaignID;
				string name = CampaignModel.CampaignName;
				// The log carries the campaign ID and name from the current model.
				HadoopLogs.AdventCalendarOpenCampaignLog log = new HadoopLogs.AdventCalendarOpenCampaignLog(id, name);
				log.Send();
			}
		}
		
		/// <summary>
		/// エリアのイベントによって、他のシーンに移動する
		/// </summary>
		/// <param name="areaModel">Area model.</param>
		public void OnGoToOtherScene(AdventAreaModel areaModel)
		{
			var stateControllerGoToOtherScene = stateController.GetStateController(AdventCalendarState.GoToOtherScene);
			GoToOtherSceneState goToOtherSceneState = stateControllerGoToOtherScene as GoToOtherSceneState;
			// An area without an event does nothing here.
			if(areaModel.HasEvent)
			{
				switch(areaModel.EventModel.Type)
				{
				case AdventEventType.ShowPopupURL:
					{
						string url = areaModel.EventModel.URL;
						// Opens the URL outside the app, with no state change.
						Application.OpenURL(url);
						break;
					}
				case AdventEventType.ShowPopupWorld:
					{
						//世界シナリオへ移動する
						goToOtherSceneState.SetScene(Scenes.WorldScenario);
						stateController.Change(AdventCalendarState.GoToOtherScene);
						break;
					}
				case AdventEventType.ShowPopupEvent:
					{
						//イベントシナリオへ移動する
						goToOtherSceneState.SetScene(Scenes.EventScenario);
						stateController.Change(AdventCalendarState.GoToOtherScene);
						break;
					}
				case AdventEventType.ShowPopupReinforce:
					{
						//強化シナリオへ移動する
						goToOtherSceneState.SetScene(Scenes.ReinforcementScenario);
						stateController.Change(AdventCalendarState.GoToOtherScene);
						break;
					}
				case AdventEventType.ShowPopupGacha: //ガチャ画面へ移動
					{
						goToOtherSceneState.SetScene(Scenes.Gacha);
						stateController.Change(AdventCalendarState.GoToOtherScene);
						break;
					}
				case AdventEventType.ShowPopupInfo: //お知らせ(ink)を表示する
					{
						// Touches stay blocked until the web view callback runs, which unguards
						// with the same key.
						TouchGuardManager.Guard("AdventCalendarController.NotificationDialog");
						Library.WebViewManager.Instance.OpenNotificationDialog((WebViewDialog webView)=>{
							TouchGuardManager.Unguard("AdventCalendarController.NotificationDialog");
						}, null, null);
						break;
					}
				}
			}
		}

		private void InitializeDebugMenu()
		{
		}

	}
}
