/*
 * Drives the city screen: it connects HUD buttons to dialog openers, turns raw pointer events into
 * facility taps, resident reactions, present-box opens and double-tap zoom, and on entry runs a
 * chain of result checks (login bonus, rank match rewards and grades, notices, help rewards,
 * challenge war field results, quest results) strictly one after another. Nearly every dialog uses
 * one overlay cycle: OpenOverlayObject spawns the prefab under the overlay layer and turns off
 * pointer and camera input, and CloseOverlay waits for the overlay fade-out before destroying the
 * object, restoring input and raising BackgroundOperationActivated. Once SceneSwitchCompleted has
 * been called, that event lets the tutorial advance. Initialize must run before the other members,
 * because it sets cityModel, the camera bounds and the input subscriptions they depend on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BridaFen.WebViewPlus;
using TeldaRel;
using TeldaRel.Scene;
using TeldaRel.Touch;
using TeldaRel.Transaction;
using Landetix.Dao;
using Landetix.Dao.MasterData;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.Dao.PlayerData;
using Landetix.Events;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.ChallengeWarField.Controller.Ranking;
using Landetix.GameComponent.Friend;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Inventory;
using Landetix.GameComponent.LoginBonus;
using Landetix.GameComponent.Message;
using Landetix.GameComponent.Other;
using Landetix.GameComponent.Other.OtherView;
using Landetix.GameComponent.Quest;
using Landetix.GameComponent.RankMatch;
using Landetix.GameComponent.Shop;
using Landetix.GameComponent.Tutorial;
using Landetix.HadoopLogs;
using Landetix.Library;
using Landetix.Model;
using Landetix.Model.City;
using Landetix.Model.Identification;
using Landetix.Model.Inventory;
using Landetix.Model.Item;
using Landetix.Model.RankMatch;
using Landetix.Model.UserSetting;
using UnityEngine;

namespace Landetix.GameComponent.City
{
	using Debug = global::Debug;

    /// <summary>
    /// Lives on the city scene object and owns all the overlay and touch state below; Initialize
    /// registers it with HistoryManager, so the back key reaches Back.
    /// </summary>
    public class CityController : GameBehaviour, IBackKeyAcceptable
    {
        #region SerializeFields

        /// <summary>
        /// Stopped, enabled, disabled and zoomed by the touch handlers; its bounds come from the
        /// territory background in InitializeCameraManager.
        /// </summary>
        [SerializeField]
        private CameraManager cameraManager;

        [SerializeField]
		private GameObject uiRootInstance;

		[SerializeField]
		private TerritoryController territoryCtrl;

        [SerializeField]
        private GameObject arrowLeft;

        [SerializeField]
        private GameObject arrowRight;

		[SerializeField]
		private GameObject prefabShopWindow;

        /// <summary>
        /// Shared cache for OpenShopUI and OpenItemShopUI. After CloseOverlay or
        /// DestroyAllOverlayDialog destroys it, Unity's null comparison makes it test as null, so
        /// the next open spawns a new window.
        /// </summary>
        private GameObject shopWndObj;

        private GameObject settingWndObj;

		[SerializeField]
		private GameObject prefabOtherWindow;
		
		/// <summary>
		/// Reused by OpenOtherUI while it exists; once its back action destroys it through
		/// CloseOverlay, the next open spawns it again.
		/// </summary>
		private GameObject otherWndObj;

		[SerializeField]
		private GameObject prefabEvolutionItemsUI;
		
		/// <summary>
		/// Spawned on the first OpenEvolutionMaterialsUI call; later calls reactivate and show this
		/// instance until DestroyAllOverlayDialog destroys it.
		/// </summary>
		private CityDialogBase evolutionMaterialsWindow;

		[SerializeField]
		private GameObject prefabInventoryItemsUI;
		
		/// <summary>
		/// Spawned on the first OpenInventoryItemsUI call; DisableInventoryItemsUI only deactivates
		/// it, so reopening reuses it until DestroyAllOverlayDialog destroys it.
		/// </summary>
		private InventoryWindow inventoryWindow;

		[SerializeField]
		private GameObject prefabGemShopDialog;
		
		[SerializeField]
		private GameObject prefabRecoverStamina;

		[SerializeField]
		private GameObject prefabEmployCarpenter;

		[SerializeField]
		private GameObject prefabCompleteConstruction;

		[SerializeField]
		private GameObject prefabCanNotConstruct;

		[SerializeField]
		private GameObject prefabStopConstruction;

		[SerializeField]
		private GameObject prefabAppReviewPrompt;
		
		[SerializeField]
		private GameObject prefabLoginBonus;

		[SerializeField]
		private OverlayEffectController overlayEffectController;

		/// <summary>
		/// Passed to every OverlayEffect fade in and out in this class, so all overlay transitions
		/// share one duration.
		/// </summary>
		[SerializeField]
		private float overlayObjOpenCloseTime;

        [SerializeField]
        private QuestFacade questFacade;

        #endregion

		/// <summary>
		/// Raised by SpawnHonorRankUp after the rank-up popup is gone; the empty default delegate
		/// lets it be invoked with no subscribers.
		/// </summary>
		public event Action RankUpDialogClosed = delegate { };
		private Transform backgroundObjectTransform;

		private FacilityPopupButtons facilityPopupButtons = null;

		private TapSensor sensor = null; 
		
		private CityModel cityModel;
		/// <summary>
		/// Drag threshold as a fraction of screen height: on a 1080-pixel-tall screen, moving more
		/// than 0.03 × 1080 = 32.4 pixels from the press point turns the touch into a drag, and it
		/// no longer counts as a tap.
		/// </summary>
		private const float tapChancelDistanceRate = 0.03f;

		/// <summary>
		/// The finger being tracked. Null means no touch is in progress. Only events carrying this
		/// finger ID are handled, until the touch ends or DisableTapSensorOperation clears it.
		/// </summary>
		private int? currentFingerID;
		/// <summary>
		/// Collider found under the press point. It is set to null when the pointer leaves it or
		/// starts dragging, and the release then counts as a touch on empty space.
		/// </summary>
		private Collider2D currentTouchedObject = null;
		/// <summary>
		/// Screen position of the press; OnPointerMoving measures drag distance from here.
		/// </summary>
		private Vector2 initialTouchPosition;

		/// <summary>
		/// Non-null during the 0.3-second window after a tap on empty space; a second empty tap
		/// inside the window triggers the zoom toggle.
		/// </summary>
		private IEnumerator waitDoubleTapEnumerator = null;
		private bool isDragged = false;
		/// <summary>
		/// Set only by SceneSwitchCompleted; BackgroundOperationActivatedEnumerator waits on it
		/// before advancing the tutorial.
		/// </summary>
		private bool isSceneSwitchCompleted = false;

		/// <summary>
		/// Cleared by SetDisabledCameraOperationTutorialAction, and no member of this class sets it
		/// back to true. After that, EnableCameraOperation leaves the camera locked and double-tap
		/// zoom is skipped.
		/// </summary>
		private bool isEnableCameraOperationInTutorial = true;
		
		public bool IsSceneLoadFinished
		{
			get { return isSceneSwitchCompleted; }
		}

		/// <summary>
		/// True while the quit dialog opened by Back is showing, so OnPointerMoveEnded drops
		/// releases that would otherwise reach the city underneath.
		/// </summary>
		private bool ignoreTouchManagerRelease = false;
		
		//XXX: if camera object will change, we need change this	
		private Camera mainCamera;

		/// <summary>
		///	Present Boxビューページ
		/// </summary>
		private PresentBoxController presentBoxController;

		/// <summary>
		/// Time.time at Initialize; CheckHelpRewardDialog holds its popup until 1.5 seconds after
		/// this.
		/// </summary>
		private float initializedTime;

		private bool hasLoginBonus = false;

		/// <summary>
		/// Raised whenever a dialog closes and the city becomes interactive again. Initialize
		/// subscribes OnBackgroundOperationActivated before passing the delegate to other objects,
		/// so the copies they receive already include that handler.
		/// </summary>
		public event Action BackgroundOperationActivated = delegate { };
        
        /// <summary>
		/// 城カメラ
		/// </summary>
		public Camera UIRootCamera
		{
            // Searches uiRootInstance's children for a camera on every access; the result is not
            // cached.
            get{ return uiRootInstance.GetComponentInChildren<Camera>();}
		}

		/// <summary>
		/// UIルートTransform
		/// uiRootはCityControllerの中で最もTransform親なので、useGUIがtrue or false　に限らず、このオブジェクトを返します。
		/// </summary>
		public Transform UIRootTransform
		{
			get
			{
				return uiRootInstance.transform;
			}
		}

        /// <summary>
        /// UIルートGameObject
        /// uiRootはCityControllerの中で最もTransform親なので、useGUIがtrue or false　に限らず、このオブジェクトを返します。
        /// </summary>
        public GameObject UIRoot
        {
            get { return uiRootInstance; }
        }

		public void Initialize()
		{
			HistoryManager.PushBackableElem(this);
			// Start time for the 1.5-second delay in CheckHelpRewardDialog.
			this.initializedTime = UnityEngine.Time.time;
			hasLoginBonus = false;
			// Must come before territoryCtrl.Initialize. A delegate passed as an argument is a
			// snapshot of its invocation list, so a handler added after the call would never reach
			// the territory controller.
			BackgroundOperationActivated += OnBackgroundOperationActivated;
			cityModel = ModelFacade.Get<CityModel>();

			// Points the HUD header and footer buttons at this controller's dialog openers;
			// OnDestroy clears the carpenter action again.
			HudManager.Header.SetRecoverStaminaAction(RecoverStamina);
			HudManager.Header.SetAddGemAction(OpenGemShop);
			HudManager.Header.SetCarpenterAddAction(() => EmployCarpenter(EmployCarpenterMessageMode.Normal));
			HudManager.Footer.SetEvolutionMaterialsButtonAction(OpenEvolutionMaterialsUI);
			HudManager.Footer.SetInventoryItemsButtonAction(OpenInventoryItemsUI);
			HudManager.Footer.SetOtherButtonAction(OpenOtherUI);
			HudManager.Footer.SetFriendButtonAction(OpenFriendUI);
			HudManager.Footer.SetCommunicationButtonAction(OpenCommunicationUI);

            InitializeEvents();

			// XXX: For now first territory is always shown. Previous territory should be kept watching. 
			//      last closed territory ID should be available to check and fetch from user data. 
			cityModel.CurrentTerritoryID = cityModel.GetFirstTerritoryID();
			
			// Builds the current territory from cityModel. BackgroundTransform is read only after
			// this, because the camera bounds are computed from it.
			territoryCtrl.Initialize(this, cityModel, BackgroundOperationActivated);	
			
			backgroundObjectTransform = territoryCtrl.BackgroundTransform;
			// If the background, its SpriteRenderer or the sprite is missing, this only logs a
			// warning, and the camera manager is left uninitialized.
			InitializeCameraManager();
			
			// First subscription of the TapSensor handlers. From here on, enable and disable calls
			// must alternate, because each EnableTapSensorOperation adds the three handlers again.
			EnableTapSensorOperation();
			overlayEffectController.Initialize();

			// The side arrows are shown and wired to previous/next territory switching only when
			// the player owns more than one territory; with one, they keep their prefab state.
			if (cityModel.GetUserCityData().TerritoryIDs.Count > 1)
			{
				arrowLeft.SetActive(true);
				arrowRight.SetActive(true);

				if (arrowLeft != null)
				{
					ArrowUICtrl arrowLeftUICtrl = arrowLeft.GetComponentInChildren<ArrowUICtrl>();
					arrowLeftUICtrl.OnClickAction += this.territoryCtrl.SwitchTerritoryToPrev;
				}
				
				if (arrowRight != null)
				{
					ArrowUICtrl arrowRightUICtrl = arrowRight.GetComponentInChildren<ArrowUICtrl>();
					arrowRightUICtrl.OnClickAction += this.territoryCtrl.SwitchTerritoryToNext;
				}
			}

			// OnDestroy removes this handler again, provided the HUD is still initialized.
			HudManager.Header.HonorRankUp += SpawnHonorRankUp;

			CharacterRarityUpdater characterRarityUpdater = new CharacterRarityUpdater();
			characterRarityUpdater.UpdateCharacterRarity();
			
			// 受取メール処理 

			StartCoroutine(SetupBoxButton());

			// Help reward collection and the entry check chain run only after the tutorial is
			// complete, so none of those dialogs interrupt it.
			if (!IsInTutorial())
			{
				IJob collectHelpRewardInCityJob = new CollectHelpRewardInCityJobCreator().Create();
				JobManager.Run(collectHelpRewardInCityJob);

				JobManager.Run(new Job(CityPrecedingJobEnumerator(), "CityPrecedingJob"));
			}
			
			// The received request count and the friend number are fetched in sequence in one
			// serialized job; the footer badge refreshes when the request count job calls back.
			SerializeJob getFriendRelatedNumbersJob = new SerializeJob("GetFriendRelatedNumbersJob");
			getFriendRelatedNumbersJob.AddJob(new GetReceivedRequestsCountJobCreator().Create(() =>
				{
					HudManager.Footer.UpdateFriendButtonBadge();
				}));
			getFriendRelatedNumbersJob.AddJob(new UpdateFriendNumberJobCreator().Create());
			JobManager.Run(getFriendRelatedNumbersJob);

			// Runs at once on entry when cityModel reports gems still owed for a completed
			// construction.
			PurchaseUnpurchasedGemOnCompleteConstruction();
            
            // Registered before TryProgress fires BootEnterCity, so this action is already
            // available if the boot step requests it.
            TutorialDirector.Instance.RegisterTutorialAction(TutorialActionID.SetDisabledCameraOperation, SetDisabledCameraOperationTutorialAction);
            TutorialDirector.Instance.PrepareForCity();
            TutorialDirector.Instance.TryProgress(TutorialFlowTrigger.BootEnterCity);
		}

		void Start()
		{
			// The main camera is found by tag. If no object carries the tag, mainCamera stays null
			// and all three pointer handlers do nothing.
			GameObject _mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
			this.mainCamera = (_mainCamera == null)? null: _mainCamera.GetComponent<Camera>();
			
		}


		/// <summary>
		/// Fetches the TapSensor from this GameObject on first use and subscribes the three pointer
		/// handlers; without a TapSensor, nothing is subscribed.
		/// </summary>
		private void InitializeTapSensor()
		{
			if(sensor == null)
			{
				sensor = GetComponent<TapSensor>();
			}
			if( sensor != null)
			{
				sensor.PointerMoveStarted += OnPointerMoveStarted;
				sensor.PointerMoving += OnPointerMoving;
				sensor.PointerMoveEnded += OnPointerMoveEnded;
			}
		}
		
		/// <summary>
		/// Removes the three handlers and releases the sensor's capture, so no pointer stays
		/// captured while input is off.
		/// </summary>
		private void ClearTapSensorEvent()
		{
			if(sensor != null)
			{
				sensor.PointerMoveStarted -= OnPointerMoveStarted;
				sensor.PointerMoving -= OnPointerMoving;
				sensor.PointerMoveEnded -= OnPointerMoveEnded;
				sensor.ReleaseCapture();
			}
		}	
		
		
		/// <summary>
		/// Back-key handler: freezes the camera, suspends release handling and opens a yes/no
		/// dialog whose yes button quits the application.
		/// </summary>
		public void Back()
		{
            ignoreTouchManagerRelease = true;
			cameraManager.StopCamera();
			cameraManager.DisableCameraOperation();
			
			AlertDialog alertDialog = AlertDialog.OpenYesNo(uiRootInstance.transform, TeldaRel.Localize.Text.Get("quit_game"), TeldaRel.Localize.Text.Get("quit_game_message"),
                                                            () => {
                            Application.Quit();
                        },
                                                            null);
			// However the dialog closes, release handling and camera operation come back.
			alertDialog.OnDialogClosed += () => 
			{
				ignoreTouchManagerRelease = false;
				cameraManager.EnableCameraOperation();
			};
			alertDialog.SetAnchor(uiRootInstance.transform);

            // A panel that was pressed when the back key arrived is released here, because the
            // touch end that would release it is ignored while the dialog is open.
            FacilityPanel panel = (currentTouchedObject != null)? 
                                   currentTouchedObject.gameObject.GetComponent<FacilityPanel>():
                                   null;
            if(panel != null)
            {
                panel.SendEvent(FacilityPanel.Event.Release);
            }
		}

        /// <summary>
        /// Tutorial action: stops the camera, clears isEnableCameraOperationInTutorial, then
        /// reports completion through the callback when one is given.
        /// </summary>
        public void SetDisabledCameraOperationTutorialAction(Action callback)
        {
            DisableCameraOperation();
            isEnableCameraOperationInTutorial = false;
            if(callback != null)
            {
                callback();
            }
        }

		private void PurchaseUnpurchasedGemOnCompleteConstruction()
		{
			uint gem = cityModel.GetUnpurchasedGemForCompleteConstruction();
			if (gem > 0)
			{
				// Uses the ShopCompleteConstruction component on this same GameObject; GemCount
				// has to be set before Run.
				ShopCompleteConstruction shopCompleteConstruction = gameObject.GetComponent<ShopCompleteConstruction>();
				shopCompleteConstruction.GemCount = gem;
				shopCompleteConstruction.Run();
			}
		}

		public void SceneSwitchCompleted()
		{
			// Until this is called, every tutorial progress attempt started by
			// BackgroundOperationActivated keeps waiting.
			isSceneSwitchCompleted = true;
		}

		public void OnDestroy()
		{
			// The overlay controller is cleaned up only if it still exists, and the header is
			// unhooked only while HudManager reports it is initialized.
			if(overlayEffectController != null)
			{
				overlayEffectController.Cleanup();
			}

			if (HudManager.IsInitialized())
			{
				HudManager.Header.SetCarpenterAddAction(null);
				HudManager.Header.HonorRankUp -= SpawnHonorRankUp;
			}

		}
		
		/// <summary>
		/// Initializes the present box found on the territory signboard as a nested coroutine.
		/// Without a signboard, presentBoxController stays null, and the mail count and
		/// notification queries return 0 and false.
		/// </summary>
		private IEnumerator SetupBoxButton()
		{
			// この部屋の看板を取ってきます。
			Transform territoryTransform = territoryCtrl.transform;
			GameObject signboard = territoryCtrl.Signboard;
			
			if(signboard != null)
			{
				this.presentBoxController = signboard.GetComponent<PresentBoxController>();
				// プレゼントボックスの初期化
                StartCoroutine(presentBoxController.Initialize(territoryTransform, uiRootInstance.transform, this));
			}
			else
			{
				Debug.LogWarning("Map has no signboard (看板)");	
			}

			
			yield return null;
		}

		private IEnumerator UpdateMessageBox()
		{
			// Starts the mailbox sync and returns at once, so the entry chain does not wait for
			// the sync to finish.
			presentBoxController.StartSyncMailBox();
			yield break;
		}

		/**
         * チュートリアルを完了していなければ true 
         */
		public bool IsInTutorial()
		{
			// True until all three of City, ReturnToWorldMapFromWarField and CityLastCutScene are
			// cleared; with only one or two cleared, the player still counts as in the tutorial.
			return !(
                TutorialDirector.Instance.IsCleared(TutorialID.City) &&
                TutorialDirector.Instance.IsCleared(TutorialID.ReturnToWorldMapFromWarField) &&
                TutorialDirector.Instance.IsCleared(TutorialID.CityLastCutScene)
            );
		}

		/// <summary>
		/// Runs each entry check to the end, in a fixed order, by stepping it with MoveNext. Each
		/// inner step becomes one yielded frame here, and the inner enumerator's yielded value is
		/// not passed on. The checks never overlap, so their dialogs appear one after another.
		/// </summary>
		private IEnumerator CityPrecedingJobEnumerator()
		{
			var initIdentificationModelJob = InitIdentificationModel();
			while (initIdentificationModelJob.MoveNext())
			{
				yield return null;
			}

			var checkLoginBonusJob = CheckLoginBonus();
			while (checkLoginBonusJob.MoveNext())
			{
				yield return null;
			}

			var updateMessageBoxJob = UpdateMessageBox();
			while (updateMessageBoxJob.MoveNext())
			{
				yield return null;
			}

			var checkRankMatchResultJob = CheckRankMatchResults();
			while (checkRankMatchResultJob.MoveNext())
			{
				yield return null;
			}

			var showInformationWebViewJob = ShowInformationWebView();
			while (showInformationWebViewJob.MoveNext())
			{
				yield return null;
			}

			var checkHelpRewardDialogJob = CheckHelpRewardDialog();
			while (checkHelpRewardDialogJob.MoveNext())
			{
				yield return null;
			}

            var processChallengeWarFieldFinalResultRoutine = ProcessChallengeWarFieldFinalResult();
            while (processChallengeWarFieldFinalResultRoutine.MoveNext())
            {
                yield return null;
            }

            var sendQuestJob = SendQuest();
            while (sendQuestJob.MoveNext()) {
                yield return null;
            }

		}

		private IEnumerator InitIdentificationModel()
		{
			IdentificationModel identificationModel = ModelFacade.Get<IdentificationModel>();
			yield break;
		}

		/// <summary>
		/// Shows the login bonus with the overlay raised before its dialog and closed after it. The
		/// chain waits until the completion callback sets shownLoginBonus; if that callback never
		/// runs, the chain stays here.
		/// </summary>
		private IEnumerator CheckLoginBonus()
		{
			bool shownLoginBonus = false;

			Action beforeOpenDialogAction = () =>
			{
				overlayEffectController.Overlay(true);
				overlayEffectController.OverlayEffect(true, overlayObjOpenCloseTime);
			};
			
			Action afterCloseDialogAction = () =>
			{
				CloseOverlay();
			};
			
			GetComponent<LoginBonusFacade>().Show(beforeOpenDialogAction, afterCloseDialogAction, () =>
			{
				shownLoginBonus = true;
			});

			while (!shownLoginBonus)
			{
				yield return null;
			}

			yield break;
		}

		private IEnumerator CheckRankMatchResults()
		{
			// Read once, so the reward, grade-decision and grade-up bonus checks all judge the
			// same moment.
			long checkTime = DateUtil.UnixTimeAsSecs();

			IEnumerator checkRankMatchRewards = CheckRankMatchRewards(checkTime);
			while (checkRankMatchRewards.MoveNext())
			{
				yield return null;
			}
			
			IEnumerator checkRankMatchGradeDecided = CheckRankMatchGradeDecided(checkTime);
			while (checkRankMatchGradeDecided.MoveNext())
			{
				yield return null;
			}

			IEnumerator checkGradeUpLoginBonus = CheckGradeUpLoginBonus(checkTime);
			while (checkGradeUpLoginBonus.MoveNext())
			{
				yield return null;
			}
		}

		/// <summary>
		/// Chooses the rank match to settle: the event whose rewards can be checked now, or else
		/// the last closed one, provided its grade is not yet decided and its decide time has come.
		/// Players who did not take part stop here.
		/// </summary>
		private IEnumerator CheckRankMatchRewards(long checkTime)
		{
			Debug.Log("-------------- check rank match rewards");

			// 報酬確認できる時刻内であれば、今やってるやつの報酬を見る。
			int eventID = RmcSystemAPI.AvailableEventID(checkTime);
			if (eventID == -1)
			{
				// (今やってるの)なければ、一番最後に締め切られたランマッチの報酬を確認。
				eventID = RmcSystemAPI.LastClosedEventID(checkTime);
				if (eventID == -1)
				{
					Debug.Log("-------------- check rank match rewards: no closed event is found.");
					yield break;
				}
				
				// 未確認ランマッチがない場合は終了。
				if (RmcDaoAPI.RankSaveData.DecideGradeHistory.Contains(eventID))
				{
					Debug.Log("-------------- check rank match rewards: the closed event has already done grade fixing process.");
					yield break;
				}

				// 到着してなければ終了。
				if (checkTime < RmcDaoAPI.RankSaveData.GetDecideGradeAvailableTime(eventID))
				{
					Debug.Log("-------------- check rank match rewards: now is before the time available.");
					yield break;
				}
			}

			// 未参加はシステム的に終わり。
			if (!RmcDaoAPI.RankSaveData.ParticipateEventHistory.Contains(eventID))
			{
				Debug.Log("-------------- check rank match rewards: didnt participate in the event " + eventID);
				yield break;
			}

			////////////////////////////////////////////////////////////////////
			// ガード設定
			LoadingIndicator loadIndicator = null;
			// Both network phases run under the touch guard and a loading indicator; each Guard is
			// paired with an Unguard under the same key before the next phase begins.
			TouchGuardManager.Guard("CheckRankMatchRewards");
			loadIndicator = LoadingIndicator.Open(null, false, LoadingIndicatorTextType.Communicating);

			// ランマッチ報酬チェックに必要なデータを取得する。
			// ランマッチシステムの前ボートのマスタデータ
			// サーバ側の現在時刻
			IEnumerator initRankMatchSystem = RmcSystemAPI.InitializeRankMatchSystem(eventID, checkTime);
			while (initRankMatchSystem.MoveNext())
			{
				yield return null;
			}

			// ボーダーずらし済みボートマスタ
			IEnumerator getBoumaruMasters = RmcTransactionAPI.GetAllBoumaruMasterIfOld(checkTime);
			while (getBoumaruMasters.MoveNext())
			{
				yield return null;
			}

			if (loadIndicator != null)
			{
				loadIndicator.Close();
			}
			TouchGuardManager.Unguard("CheckRankMatchRewards");

			// ランマッチ報酬チェック

			TouchGuardManager.Guard("CheckRankMatchRewards");
			loadIndicator = LoadingIndicator.Open(null, false, LoadingIndicatorTextType.Communicating);

			List<RmcRewardAPI.RewardsInfo> rewards = new List<RmcRewardAPI.RewardsInfo>();
			List<RmcRewardAPI.RewardsInfo> rewardsFailed = new List<RmcRewardAPI.RewardsInfo>();

			// The reward check and the grade update run as two parallel jobs, and the loop waits
			// until both are done. The reward job fills rewards and rewardsFailed.
			Job checkRewardsJob = new Job(RmcRewardAPI.CheckRewards(checkTime, rewards, rewardsFailed), "CityController.CheckRewards");
			JobManager.Run(checkRewardsJob);

			Job updateUserGradeJob = new Job(RmcTransactionAPI.UpdateUserGradeIfOld(checkTime), "CityController.UpdateUserGrade");
			JobManager.Run(updateUserGradeJob);

			while (!checkRewardsJob.IsDone || !updateUserGradeJob.IsDone)
			{
				yield return null;
			}

			if (loadIndicator != null)
			{
				loadIndicator.Close();
			}
			TouchGuardManager.Unguard("CheckRankMatchRewards");

			// 新しい報酬情報があるのならそれを配る。
			if (rewards.Count == 0)
			{
				yield break;
			}

			// Rewards are granted and recorded in history only when the check found some; with
			// none, the method ends before touching the overlay.
			RmcRewardAPI.GiveRewardsToPlayer(rewards);

			// 受け取り済みの報酬を登録
			RmcRewardAPI.UpdateGotRewardHistory(rewards, rewardsFailed);

			// Input stays off while the rewards are shown. The handler added to
			// OnOverlayEffectOuted turns it back on and raises BackgroundOperationActivated after
			// the fade-out.
			DisableTapSensorOperation();
			overlayEffectController.Overlay(true);
			overlayEffectController.OverlayEffect(true, this.overlayObjOpenCloseTime);			
			
			// 報酬をポップアップ表示
			IEnumerator dispRewards = RmcCommonTransaction.DisplayRewards(this.overlayEffectController.OverlayLayer, rewards);
			while (dispRewards.MoveNext())
			{
				yield return null;
			}
							
			overlayEffectController.OverlayEffect(false, this.overlayObjOpenCloseTime);
			overlayEffectController.OnOverlayEffectOuted += () =>
			{
				overlayEffectController.Overlay(false);
				EnableTapSensorOperation();

				BackgroundOperationActivated();
			};
		}

		/// <summary>
		/// Settles the grade of the last closed rank match. It runs only when no event is open, the
		/// player took part, the event is not in DecideGradeHistory yet, and the decide time has
		/// come.
		/// </summary>
		private IEnumerator CheckRankMatchGradeDecided(long checkTime)
		{
			int eventID = RmcSystemAPI.AvailableEventID(checkTime);
			Debug.Log("-------------- check rank match grade decided ");
			if (eventID != -1)
			{
				Debug.Log("-------------- check rank match grade decided: Now is in event schedule ");
				yield break;
			}
			
			EventSchedule lastSchedule = RmcSystemAPI.GetLastClosedRankMatchEvent(checkTime);
			if (lastSchedule == null)
			{
				Debug.Log("-------------- check rank match grade decided: there is not event held before.");
				yield break;
			}

			UserRankMatchDataEntry rankMatchDataEntry = RmcDaoAPI.RankSaveData;
			if (!rankMatchDataEntry.ParticipateEventHistory.Contains(lastSchedule.EventID))
			{
				Debug.Log("-------------- check rank match grade decided: didnt participated in the event " + lastSchedule.EventID);
				yield break;
			}
				
			// 昇格会もチェック済みならば、処理しない
			if (rankMatchDataEntry.DecideGradeHistory.Contains(lastSchedule.EventID))
			{
				Debug.Log("-------------- check rank match grade decided: already got checked");
				yield break;
			}

			// 昇格発表時間の前ならば処理しない
			if (checkTime < rankMatchDataEntry.GetDecideGradeAvailableTime(lastSchedule.EventID))
			{
				Debug.Log("-------------- check rank match grade decided: now is before the time available.");
				yield break;
			}

			////////////////////////////////////////////////////////////////
			// 昇格会チェック開始
			
			TouchGuardManager.Guard("CheckRankMatchGradeDecided");
			LoadingIndicator indicator = LoadingIndicator.Open(null, false, LoadingIndicatorTextType.Communicating);

			// Fetches the new grade under a touch guard; the user.Grade read after this loop is
			// what the trophy and the animation use.
			IEnumerator updateGrade = RmcTransactionAPI.UpdateUserGrade();
			while (updateGrade.MoveNext())
			{
				yield return null;
			}
			
			if (indicator != null)
			{
				indicator.Close();
			}
			TouchGuardManager.Unguard("CheckRankMatchGradeDecided");

			UserModel user = ModelFacade.Get<UserModel>();

			// Recorded before the trophy and animation, so later entries stop at the
			// DecideGradeHistory check.
			rankMatchDataEntry.AddToDecideGradeHistory(lastSchedule.EventID);

			RankMatchRewardMasterEntry rewardData = RmcDaoAPI.GetRewardMasterEntry(lastSchedule.EventID, user.Grade);
			// A trophy is given only when the reward master has an entry for this event and grade.
			if (rewardData != null)
			{
				GiftBundleListModel trophy = new GiftBundleListModelBuilder().BuildByGiftID(rewardData.Trophy);
				trophy.Give();
			}
			
			DisableTapSensorOperation();
			overlayEffectController.Overlay(true);
			overlayEffectController.OverlayEffect(true, this.overlayObjOpenCloseTime);		
			
			// 昇格演出
			RmcDecideRankController decideRankController = UIMisc.AddChildWithResourceLoadAndGetComponent(overlayEffectController.OverlayLayer, "Prefabs/RankMatch/DecideRank/DecideRank", typeof(RmcDecideRankController)) as RmcDecideRankController;
			if (decideRankController != null)
			{
				decideRankController.Setup(user.Grade, lastSchedule.EventID);
				UIMisc.ToForefront(decideRankController.gameObject, false);
				decideRankController.Open();

				// Waits until the player closes the animation, then destroys it before the overlay
				// fades out.
				while (decideRankController.IsOpen)
				{
					yield return null;
				}

				Destroy(decideRankController.gameObject);
			}

			overlayEffectController.OverlayEffect(false, this.overlayObjOpenCloseTime);
			overlayEffectController.OnOverlayEffectOuted += () =>
			{
				overlayEffectController.Overlay(false);
				EnableTapSensorOperation();
				BackgroundOperationActivated();
			};
		}

		/// <summary>
		/// Gives the grade login bonus at most once per daily login bonus: it proceeds only when
		/// LastLoginBonusTime is newer than LastGradeLoginBonusTime.
		/// </summary>
		private IEnumerator CheckGradeUpLoginBonus(long checkTime)
		{
			Debug.Log("------------------ grade up login bonus.");
			
			UserModel userModel = ModelFacade.Get<UserModel>();
			if (userModel.LastGradeLoginBonusTime >= userModel.LastLoginBonusTime)
			{
				Debug.Log("------------------ grade up login bonus: already got daily bonus.");
				yield break;
			}
			// Marked as used before any of the checks that follow, so if a later check fails, this
			// login's bonus still counts as consumed and is not retried until the next daily login
			// bonus.
			userModel.LastGradeLoginBonusTime = userModel.LastLoginBonusTime;
			
			// 現在進行中のイベントは無視
			int eventID = RmcSystemAPI.AvailableEventID(checkTime);
			if (eventID != -1)
			{
				Debug.Log("------------------ grade up login bonus: now on schedule.");
				yield break;
			}
			
			// 最新の締め切り済みイベントスケジュール取得
			EventSchedule lastSchedule = RmcSystemAPI.GetLastExpiredRankMatchEvent(checkTime);
			if (lastSchedule == null)
			{
				Debug.Log("------------------ grade up login bonus: doesnt find the last event.");
				yield break;
			}
			
			// 最新の締め切りイベントが現在より前にあるかを確認
			if (!lastSchedule.IsExpired())
			{
				Debug.Log("------------------ grade up login bonus: now is not expired yet.");
				yield break;
			}

			// 参加したイベントであるか
			UserRankMatchDataEntry rankMatchDataEntry = RmcDaoAPI.RankSaveData;
			if (!rankMatchDataEntry.ParticipateEventHistory.Contains(lastSchedule.EventID))
			{
				Debug.Log("------------------ grade up login bonus: not participated.");
				yield break;
			}
			
			// 参加して一番最新に締め切られたイベントスケジュール
			EventSchedule lastClosedEventSchedule = RmcSystemAPI.GetLastClosedRankMatchEvent(checkTime);
			if (lastClosedEventSchedule == null)
			{
				Debug.Log("------------------ grade up login bonus: could not find the last closed event.");
				yield break;
			}

			// The last expired event and the last closed event must be the same one; in the span
			// between an event's closing and its expiry they differ, and no bonus is given.
			if (lastClosedEventSchedule.EventID != lastSchedule.EventID)
			{
				Debug.Log("------------------ grade up login bonus: lastClosedEvent and lastExpredEvent is different. You can not get GradeUpLoginBonus between the last event's ClosedAt and ExpiredAt.");
				yield break;
			}
			
			GradeMasterEntry gradeData = RmcDaoAPI.UserSaveData.GradeMasterEntry;
			RankMatchRewardMasterEntry rewardData = RmcDaoAPI.GetRewardMasterEntry(lastSchedule.EventID, RmcDaoAPI.UserSaveData.Grade);
			// No bonus is given without grade data, a reward entry for the event and grade, and at
			// least one login bonus gift.
			if (gradeData == null || rewardData == null || rewardData.LoginBonus.Count == 0)
			{
				Debug.Log("------------------ grade up login bonus: there's not available login bonus. grade:" + gradeData +" rewardData:" + rewardData + " count:" + (rewardData != null?rewardData.LoginBonus.Count.ToString():"null"));
				yield break;
			}

			GiftBundleListModel giftListModel = new GiftBundleListModelBuilder().BuildByGiftIDs(rewardData.LoginBonus);
			giftListModel.Give();
			
			// Each granted gift is logged with source GRADE_BONUS, and dirty data is saved before
			// anything is shown.
			foreach (AbstractGiftModel gift in giftListModel.GetGiftList())
			{
                GetItemLog.Send(gift.ItemType, gift.ElementID, gift.Amount, GetItemLog.ItemFromType.GRADE_BONUS);
			}
			
			HeapManager.UpdateDirtyDao(false, null, true);

			DisableTapSensorOperation();
			overlayEffectController.Overlay(true);
			overlayEffectController.OverlayEffect(true, this.overlayObjOpenCloseTime);		
			
			RmcLoginBonusController loginBonusController = null;
			// Chooses the presentation prefab by grade category. Any other category leaves the
			// controller null; the bonus has still been given, and only a log line is written.
			switch (gradeData.Category)
			{
				case GradeCategory.Normal: 	loginBonusController = UIMisc.AddChildWithResourceLoadAndGetComponent(overlayEffectController.OverlayLayer, "Prefabs/RankMatch/LoginBonus/LoginBonusNormal", typeof(RmcLoginBonusController)) as RmcLoginBonusController; break;
				case GradeCategory.Middle: 	loginBonusController = UIMisc.AddChildWithResourceLoadAndGetComponent(overlayEffectController.OverlayLayer, "Prefabs/RankMatch/LoginBonus/LoginBonusMid", typeof(RmcLoginBonusController)) as RmcLoginBonusController; break;
				case GradeCategory.High: 	loginBonusController = UIMisc.AddChildWithResourceLoadAndGetComponent(overlayEffectController.OverlayLayer, "Prefabs/RankMatch/LoginBonus/LoginBonusHigh", typeof(RmcLoginBonusController)) as RmcLoginBonusController; break;
			}

			if (loginBonusController != null)
			{
				UIMisc.ToForefront(loginBonusController.gameObject, false);
				loginBonusController.Grade = gradeData.ID;
				loginBonusController.GradeName = gradeData.Name;
				loginBonusController.SetupItems(rewardData.LoginBonus);
				loginBonusController.Open();

				while (loginBonusController.IsOpen)
				{
					yield return null;
				}
				
				Destroy(loginBonusController.gameObject);
			}
			else
			{
				Debug.Log("--------------------- Login bouus controller is null.");
			}
			
			overlayEffectController.OverlayEffect(false, this.overlayObjOpenCloseTime);
			overlayEffectController.OnOverlayEffectOuted += () =>
			{
				overlayEffectController.Overlay(false);
				EnableTapSensorOperation();
				BackgroundOperationActivated();
			};
		}
		
		private IEnumerator ShowInformationWebView()
		{
			// The notification web view opens when there is a new notification or hasLoginBonus is
			// set, and the entry chain waits until it is dismissed.
			if (HasNewNotification() || hasLoginBonus)
			{
				LoadingIndicator loadingIndicator = null;
				bool isWebViewClosed = false;
				
				// Released in the dismiss callback; OpenNotificationDialog adds its own guard
				// under a separate key.
				TouchGuardManager.Guard("CityController.ShowInformationWebView");

				OpenNotificationDialog(() =>
				{
					isWebViewClosed = true;
					TouchGuardManager.Unguard("CityController.ShowInformationWebView");
				}, () =>
				{
					// Communication start and end show and hide the HUD filter together with a
					// loading indicator.
					HudManager.Filter.Show();
					loadingIndicator = LoadingIndicator.Open(null, false, LoadingIndicatorTextType.Communicating);
				}, () =>
				{
					HudManager.Filter.Hide();
					loadingIndicator.Close();
				});

				while (!isWebViewClosed)
				{
					yield return null;
				}
			}

			yield break;
		}
		
		/// <summary>
		/// Pays the help reward at most once per local calendar day, and only if any help was
		/// counted, then shows a popup with the totals.
		/// </summary>
		private IEnumerator CheckHelpRewardDialog()
		{
			UserModel userModel = ModelFacade.Get<UserModel>();
			
			// Both times are reduced to local dates, so the check is per day: a reward taken at
			// 23:50 still allows another at 00:10 the next day.
			DateTime lastHelpRewardDate = DateUtil.UnixTimeToLocalDateTime(userModel.LastHelpRewardTime).Date;
			// DateUtil.UnixTime() is divided by 1000 here; the same value is stored in
			// LastHelpRewardTime further down.
			long currentTimeInSec = DateUtil.UnixTime() / 1000;
			DateTime currentDate = DateUtil.UnixTimeToLocalDateTime(currentTimeInSec).Date;
			
			if (currentDate <= lastHelpRewardDate)
			{
				yield break;
			}

			uint helpedFriend = userModel.HelpedFriend;
			uint helpedNonFriend = userModel.HelpedNonFriend;
			
			if (helpedFriend == 0 && helpedNonFriend == 0)
			{
				yield break;
			}
			
			TouchGuardManager.Guard(GetType().Name + ".HelpRewardPopup");

			// Keeps the popup back until 1.5 seconds after Initialize, with touches guarded in the
			// meantime.
			while (UnityEngine.Time.time < this.initializedTime + 1.5f)
			{
				yield return null;
			}

			GameObject helpRewardDialogPrefab = Resources.Load("Prefabs/Friend/HelpRewardDialog", typeof(GameObject)) as GameObject;
			GameObject helpRewardDialogGO = OpenOverlayObject(helpRewardDialogPrefab);
			UIMisc.ToForefront(helpRewardDialogGO, false);

			HelpRewardDialog helpRewardDialog = helpRewardDialogGO.GetComponent<HelpRewardDialog>();

			// Fixed rates per counted help: 3 friend helps and 2 non-friend helps give 3 × 600 =
			// 1800 and 2 × 200 = 400, so Money rises by 2200.
			int rewardFromFriend = 600 * (int)helpedFriend;
			int rewardFromNonFriend = 200 * (int)helpedNonFriend;

			InventoryItemMoney inventoryItemMoney = new InventoryItemMoney();

            // One money acquisition log is sent per source, and only when that source paid
            // something.
            if (0 < rewardFromFriend)
            {
                GetItemLog getItemLog = new GetItemLog((int)InventoryItemType.Money.TypeID, (int)inventoryItemMoney.InstanceID, GetItemLog.ItemFromType.HELPER_REWARD_FROM_FRIEND, rewardFromFriend, inventoryItemMoney.ItemData.ItemName);
			    getItemLog.Send();
            }
			
			if (0 < rewardFromNonFriend)
			{
                GetItemLog getItemLog = new GetItemLog((int)InventoryItemType.Money.TypeID, (int)inventoryItemMoney.InstanceID, GetItemLog.ItemFromType.HELPER_REWARD_FROM_NON_FRIEND, rewardFromNonFriend, inventoryItemMoney.ItemData.ItemName);
			    getItemLog.Send();
			}
			
			// Runs after the fade-out: resets the header rank and money displays, then saves dirty
			// data.
			Action onOverlayEffectOutedAction = () =>
			{
				HudManager.Header.ResetObject(Header.ObjectType.Rank);
				HudManager.Header.ResetObject(Header.ObjectType.MoneyAndMeterial);
				HeapManager.UpdateDirtyDao(false, null, true);
			};
			
			helpRewardDialog.Initialize(rewardFromFriend, rewardFromNonFriend,
			                            600, 200,
			                            helpedFriend, helpedNonFriend);
			helpRewardDialog.SetAnchor(UIRootTransform);
			helpRewardDialog.OnDialogClosed += () =>
			{
				CloseOverlay(helpRewardDialogGO, onOverlayEffectOutedAction);
			};
			
			HudManager.Header.HighlightObject(Header.ObjectType.MoneyAndMeterial);
			HudManager.Header.HighlightObject(Header.ObjectType.Rank);
			// The model is updated before the popup opens. The help counts are reduced by exactly
			// the values that were read and paid, rather than set to zero.
			userModel.Money += rewardFromFriend + rewardFromNonFriend;
			userModel.HelpedFriend -= helpedFriend;
			userModel.HelpedNonFriend -= helpedNonFriend;
			userModel.LastHelpRewardTime = currentTimeInSec;
			
			DeALAudio.Instance.Play("CityUISE", "RetrieveMoney");

            // ポップアップで通貨の値が描画されないことがあるので、ポップアップ前に1フレーム待つ
            yield return null;

			helpRewardDialog.Open();
			
			// The guard is lifted once the popup is open; the chain then waits until the popup
			// closes.
			TouchGuardManager.Unguard(GetType().Name + ".HelpRewardPopup");

			while (helpRewardDialog.IsOpen)
			{
				yield return null;
			}
			
			yield break;
		}

		private IEnumerator ProcessChallengeWarFieldFinalResult()
		{
			// Hosts a temporary result controller on this GameObject, lets it grant rewards and
			// show the final result through this class's overlay open and close, and removes the
			// component when its finished callback fires.
			ChallengeWarFieldFinalResultController challengeWarFieldFinalResultController = gameObject.AddComponent<ChallengeWarFieldFinalResultController>();

			// Initialize からした部分は Scene 切り替えを挟んだ後に取り出す処理になったときにも必要
			challengeWarFieldFinalResultController.Initialize(overlayEffectController.OverlayLayer, int.MaxValue);
			challengeWarFieldFinalResultController.LoadingIndicatorParent = UIRoot;

            bool processingChallengeWarField = true;
            challengeWarFieldFinalResultController.ProcessRewardAndShowFinalResult(() => processingChallengeWarField = false,
                    (GameObject go) => {
                    	OpenOverlay(go);
                    }, 
                    (GameObject go) => {
                    	CloseOverlay(go);
                    }
                );

            while (processingChallengeWarField)
            {
                yield return null;
            }
    
            Destroy(challengeWarFieldFinalResultController);
		}

        private IEnumerator SendQuest()
		{
            Debug.Log("SendQuest");
            // Sends the current quest result with an empty callback and ends at once; the chain
            // does not wait for the send.
            this.questFacade.SendCurrentResult(()=>{
            });
			yield break;
		}
        
		#region public

		public void EnableCameraOperation()
		{
			// Turns camera input back on only while the tutorial has not disabled camera
			// operation.
			if (isEnableCameraOperationInTutorial)
			{
				cameraManager.EnableCameraOperation();
			}
		}

		public void DisableCameraOperation()
		{
			// Unlike EnableCameraOperation, this ignores the tutorial flag: it always stops the
			// camera and turns its input off.
			cameraManager.StopCamera();
			cameraManager.DisableCameraOperation();
		}

		public void EnableTapSensorOperation()
		{
			// Called each time an overlay closes. It must follow a DisableTapSensorOperation, or
			// the pointer handlers end up subscribed twice.
			InitializeTapSensor();
			EnableCameraOperation();
		}

		public void DisableTapSensorOperation()
		{
			// Turns off camera and pointer input and forgets the tracked finger, so a touch in
			// progress is dropped instead of finishing as a tap.
			DisableCameraOperation();
			ClearTapSensorEvent();
			currentFingerID = null;
		}

        public bool IsPerformanceExist
        {
            get
            {
                return this.territoryCtrl.IsPerformanceExist;
            }
        }

		private void OpenCityDetail()
		{
			// Opens the national power popup through the overlay cycle; closing it passes the
			// popup to CloseOverlay and raises BackgroundOperationActivated.
			GameObject popupPrefab = Resources.Load("Prefabs/City/CityNationalPowerPopup", typeof(GameObject)) as GameObject;
			GameObject popupObj = OpenOverlayObject(popupPrefab);
			UIMisc.ToForefront(popupObj, false);
			CityDialogBase popup = popupObj.GetComponent<CityDialogBase>();
			popup.SetAnchor(UIRootTransform);
			popup.Open();

			popup.OnDialogClosed += () =>
				{
					CloseOverlay(popupObj);
					BackgroundOperationActivated();
				};
		}

		void OnBackgroundOperationActivated()
		{
			StartCoroutine(BackgroundOperationActivatedEnumerator());
		}

		IEnumerator BackgroundOperationActivatedEnumerator()
		{
			// Tutorial progress on a city touch waits until SceneSwitchCompleted has been called;
			// each raise of the event starts its own waiting coroutine.
			while (!isSceneSwitchCompleted)
			{
				yield return null;
			}
            TutorialDirector.Instance.TryProgress(TutorialFlowTrigger.TouchScreenInCity);
		}
		
		private void OnPointerMoveStarted(object sender, NotifyEventArgs<TouchInformation> args)
		{
			// A touch is tracked only when none is being tracked and the camera is not zooming, so
			// a second finger is ignored. The collider under the touch's world position comes from
			// Physics2D.OverlapPoint, and a FacilityPanel on it receives Press.
			if (!currentFingerID.HasValue && !cameraManager.IsZooming)
			{
				if (mainCamera != null)
				{
					currentFingerID = args.Notice.FingerId;
					
                    Vector3 v3 = mainCamera.ScreenToWorldPoint(args.Notice.ScreenPoint);
					currentTouchedObject = Physics2D.OverlapPoint(v3);
					initialTouchPosition = args.Notice.ScreenPoint;
					isDragged = false;
					
					if (currentTouchedObject != null)
					{
						FacilityPanel panel = currentTouchedObject.gameObject.GetComponent<FacilityPanel>();
						if (panel != null)
						{
							panel.SendEvent(FacilityPanel.Event.Press);
						}
					}
				}
			}
		}
		
		private void OnPointerMoving(object sender, NotifyEventArgs<TouchInformation> args)
		{
			// Handles only the tracked finger: it marks a drag once the pointer passes the
			// threshold, and it releases the pressed panel if the pointer leaves the collider or
			// drags.
			if (currentFingerID == args.Notice.FingerId && currentFingerID.HasValue)
			{
                if(mainCamera != null)
                {
                    Vector3 v3 = mainCamera.ScreenToWorldPoint(args.Notice.ScreenPoint);
                    // Distance in screen pixels from the press point, divided by screen height;
                    // once isDragged is set, it stays true until the touch ends.
                    if ((args.Notice.ScreenPoint - initialTouchPosition).magnitude / Screen.height > tapChancelDistanceRate)
                    {
                        isDragged = true;
                    }
                    
                    if (currentTouchedObject != null)
                    {
                        if (currentTouchedObject != Physics2D.OverlapPoint(v3) || isDragged)
                        {
                            FacilityPanel panel = currentTouchedObject.gameObject.GetComponent<FacilityPanel>();
                            if (panel != null)
                            {
                                panel.SendEvent(FacilityPanel.Event.Release);
                            }
                            currentTouchedObject = null;
                        }
                    }
                }
			}
		}
		
		private void OnPointerMoveEnded(object sender, NotifyEventArgs<TouchInformation> args)
		{
			// Finishes the tracked touch. Ending over the pressed object, or being cancelled, lets
			// that object react: a panel taps or releases, a resident plays its action, the
			// present box opens. Otherwise, an undragged release closes the facility popup, and a
			// release over empty space feeds the double-tap check.
			if (ignoreTouchManagerRelease)
			{
				return;
			}
			
            if (currentFingerID == args.Notice.FingerId && currentFingerID.HasValue)
			{
                if(mainCamera != null)
                {
                    Vector3 v3 = mainCamera.ScreenToWorldPoint(args.Notice.ScreenPoint);
                    bool isTouchHandled = false;
                    if (currentTouchedObject != null)
                    {
                        // A cancelled touch counts as handled even away from the object, so the
                        // panel gets Release and the popup buttons are not closed.
                        if (args.Notice.TouchStatus == TouchStatus.TouchCanceled
                            || currentTouchedObject == Physics2D.OverlapPoint(v3))
                        {
                            isTouchHandled = true;

                            FacilityPanel panel = 
                                (currentTouchedObject != null) ? currentTouchedObject.gameObject.GetComponent<FacilityPanel>() : null;
                            if (panel != null)
                            {
                                if(args.Notice.TouchStatus == TouchStatus.TouchEnded)
                                {
                                    // 建設中にCameraが移動しないようにガードをかける
                                    // Cameraの移動はUpdateで行われているため、1フレーム待ってからアンロックする
                                    if (!TouchGuardManager.IsTouchManagerGuarded)
                                    {
                                        string touchGuardKey = GetType().Name;
                                        TouchGuardManager.Guard(touchGuardKey);
                                        
                                        StartCoroutine
                                            (CityUITools.FrameDelayedAction
                                                 (1, () =>
                                                  {
                                                      TouchGuardManager.Unguard(touchGuardKey);
                                                  }
                                                  )
                                             );
                                        
                                        // Tap is sent only when no guard is active. A guarded
                                        // touch end leaves the panel with neither Tap nor Release.
                                        panel.SendEvent(FacilityPanel.Event.Tap);
                                    }
                                }
                                else
                                {
                                    panel.SendEvent(FacilityPanel.Event.Release);
                                }
                            }
                            
                            ResidentsAI residents = 
                                (currentTouchedObject != null) ? currentTouchedObject.gameObject.GetComponent<ResidentsAI>() : null;
							if (residents != null)
							{
								if(args.Notice.TouchStatus == TouchStatus.TouchEnded)
								{
									// A resident reacts only to a completed touch, not a cancelled
									// one.
									residents.PlayOneShotAction();
								}
							}
							
							PresentBoxController pbController = 
								(currentTouchedObject != null) ? currentTouchedObject.gameObject.GetComponent<PresentBoxController>() : null;
							// The present box opens only on a real touch end with no active guard,
							// and it takes the same one-frame guard as a panel tap.
							if (pbController != null
							    && args.Notice.TouchStatus == TouchStatus.TouchEnded
							    && !TouchGuardManager.IsTouchManagerGuarded)
							{
								string touchGuardKey = GetType().Name;
								TouchGuardManager.Guard(touchGuardKey);
								
								StartCoroutine
									(CityUITools.FrameDelayedAction
										(1, () =>
											{
												TouchGuardManager.Unguard(touchGuardKey);
											}
										)
									);
								
								OpenPresentBoxUI();
							}
                        }
                    }
                    
                    // A plain tap that hit no reacting object closes the facility popup buttons; a
                    // drag leaves them open.
                    if (!isTouchHandled
                        && args.Notice.TouchStatus == TouchStatus.TouchEnded
                        && !isDragged)
                    {
						CloseFacilityPopupButtons();
                    }
                    
                    // The first tap on empty space opens a 0.3-second window, and a second tap
                    // inside it ends the window and calls ToggleScale(4f). While the tutorial
                    // blocks the camera, each empty tap starts a new window instead of zooming. A
                    // touch that ended on an object closes any open window.
                    if (currentTouchedObject == null && args.Notice.TouchStatus == TouchStatus.TouchEnded)
                    {
						if (waitDoubleTapEnumerator != null && isEnableCameraOperationInTutorial)
						{
							StopCoroutine(waitDoubleTapEnumerator);
							waitDoubleTapEnumerator = null;
							cameraManager.ToggleScale(4f);
						}
						else
						{
							waitDoubleTapEnumerator = WaitDoubleTap(sender, args);
							StartCoroutine(waitDoubleTapEnumerator);
						}
                    }
					else if (waitDoubleTapEnumerator != null)
					{
						StopCoroutine(waitDoubleTapEnumerator);
						waitDoubleTapEnumerator = null;
					}
                    
                    // Cleared so the next press starts from a fresh state.
                    currentTouchedObject = null;
                    currentFingerID = null;
					isDragged = false;
                }
			}
		}

		private IEnumerator WaitDoubleTap(object sender, NotifyEventArgs<TouchInformation> args)
		{
			// Closes the double-tap window 0.3 seconds after it opened.
			yield return new WaitForSeconds(0.3f);
			
			waitDoubleTapEnumerator = null;
		}

		public void ReInitialize()
		{

			// Debug builds only: reloads the city model and rebuilds the territory with the same
			// BackgroundOperationActivated delegate.
			if (!Debug.isDebugBuild)
			{
				return;
			}
		
			cityModel.Reinitialize();
			territoryCtrl.Initialize(this, cityModel, BackgroundOperationActivated);
		}

		#endregion
		
		#region private
		
		private void InitializeCameraManager()
		{
			if (backgroundObjectTransform == null)
			{
				Debug.LogWarning("Can't find the background sprite in the territory prefab. you need to insert game object named \"Background\" ");
				return;
			}
			
			SpriteRenderer spriteRenderer = backgroundObjectTransform.GetComponentInChildren<SpriteRenderer>();
			if (spriteRenderer == null)
			{
				Debug.LogWarning("\"Background\" object needs to contain sprite renderer.");
				return;
			}
			
			if (spriteRenderer.sprite == null)
			{
				Debug.LogWarning("\"Background\" object's sprite is null.");
				return;
			}
			
			// The width is scaled by 0.75, and both sizes by the background's local scale divided
			// by 100. A 2048 × 1536 sprite at scale 1 gives 0.75 × 2048 / 100 = 15.36 wide and
			// 1536 / 100 = 15.36 high.
			cameraManager.Initialize(0.75f * spriteRenderer.sprite.rect.width * backgroundObjectTransform.localScale.x / 100f, 
			                         spriteRenderer.sprite.rect.height * backgroundObjectTransform.localScale.y / 100f, 
			                         backgroundObjectTransform.position, 
			                         this);
		}
		
		public void OpenFacilityPopupButtons(FacilityPanel panel)
		{
			// The popup buttons are spawned under the UI root on first use and then kept.
			if (facilityPopupButtons == null)
			{
				GameObject prefab = Resources.Load("Prefabs/City/FacilityPopupButtons/FacilityPopupButtons") as GameObject;
				GameObject assetObj = CityUITools.SpawnPrefab(prefab, uiRootInstance.transform);
				
				facilityPopupButtons = assetObj.GetComponent<FacilityPopupButtons>();
				facilityPopupButtons.Init(overlayEffectController, this, BackgroundOperationActivated);
			}

			UserFacilityDataEntry userFacilityDataEntry = cityModel.GetUserFacilityPanelInfoInCurrent(panel.PanelID);
		
			// Tapping the panel that is already selected closes the buttons. Any other panel opens
			// them with that panel's user facility data and lets the tutorial advance.
			if (facilityPopupButtons.SelectedFacilityPanel != panel)
			{
				facilityPopupButtons.Open(userFacilityDataEntry, panel);

				TutorialDirector.Instance.TryProgress(TutorialFlowTrigger.TapFacilityPanel); 
			}
			else
			{
				facilityPopupButtons.Close();
			}
		}

		public void CloseFacilityPopupButtons(FacilityPanel panel = null)
		{
			if (facilityPopupButtons != null)
			{
				// With no argument, it closes whatever is open; with a panel, it closes only when
				// that panel is the selected one.
				if (panel == null || panel == facilityPopupButtons.SelectedFacilityPanel)
				{
					facilityPopupButtons.Close();
				}
			}
		}

		public void SpawnFacilityListBoard(FacilityPanel facilityPanel)
		{
			// Opens the facility build list for a panel on the overlay layer, giving it the
			// overlay controller and this controller; closing it goes through CloseOverlay and
			// raises BackgroundOperationActivated.
			GameObject prefab = Resources.Load("Prefabs/City/FacilityBuild/FacilityBuildTypeListPopup", typeof(GameObject)) as GameObject;
			GameObject facilitySelectGO = OpenOverlayObject(prefab);
			UIMisc.ToForefront(facilitySelectGO, false);
			FacilityBuildTypeListPopup upgradePopup = facilitySelectGO.GetComponent<FacilityBuildTypeListPopup>();
			upgradePopup.SetAnchorParent(overlayEffectController.OverlayLayer.transform);
			upgradePopup.SetOverlayController(overlayEffectController);
			upgradePopup.SetCityController(this);
			upgradePopup.OnDialogClosed += () => 
				{
					CloseOverlay(facilitySelectGO);
					BackgroundOperationActivated();
				};
			upgradePopup.SetFacilityPanel(facilityPanel);
			
			upgradePopup.LateOpen();
		}

		public IEnumerator SpawnHonorRankUp(int rank)
		{
			// Plays the rank-up animation, then the rank-up popup. Each is waited on until its
			// GameObject is destroyed, since Unity reports destroyed objects as null. Then
			// RankUpDialogClosed fires, the overlay closes and BackgroundOperationActivated is
			// raised.
			GameObject rankUpAnimPrefab = Resources.Load("Prefabs/Common/RankUp/RankUpAnimation") as GameObject;
			GameObject rankUpAnimGO = CityUITools.SpawnPrefab(rankUpAnimPrefab, UIRoot.transform);
			UIMisc.ToForefront(rankUpAnimGO, false);

			while (rankUpAnimGO != null)
			{
				yield return null;
			}
			
			GameObject rankUpPopupPrefab = Resources.Load("Prefabs/Common/RankUp/RankUpPopupController") as GameObject;
			
			GameObject rankUpPopupGO = OpenOverlayObject(rankUpPopupPrefab);
			RankUpPopupController rankUpPopupController = rankUpPopupGO.GetComponent<RankUpPopupController>();
			rankUpPopupController.Init(rank, UIRootTransform);
			
			while (rankUpPopupGO != null)
			{
				yield return null;
			}
			
			if (RankUpDialogClosed != null)
			{
				RankUpDialogClosed();
			
		        CloseOverlay();
			}
			
			BackgroundOperationActivated();
		}

		public void StartCastleLevelUpSequence(List<FacilityBuildMaxMasterEntry> unlockedFacilities, GiftBundleListModel reward)
		{
			// With unlocked facilities, the unlock popup comes first and chains the reward popup
			// after it. With no unlocks, only the reward popup shows. With neither, nothing
			// happens.
			if (unlockedFacilities != null && unlockedFacilities.Count > 0)
			{
				SpawnCastleLevelUpFacilityPopup(unlockedFacilities, reward);
			}
			else if(reward != null)
			{
				SpawnCastleLevelUpRewardPopup(reward);
			}
		}

		private void SpawnCastleLevelUpFacilityPopup(List<FacilityBuildMaxMasterEntry> unlockedFacilities, GiftBundleListModel rewardForNextPopup)
		{
			Action closeAction;
			
			// If the header's honor guard is active, it is lifted while this popup shows and
			// restored by the close action. HonorAnimationBlocked is cleared here only when no
			// reward popup follows, because that popup clears it itself.
			if (TouchGuardManager.ContainsNGUIKey("Header.Honor"))
			{
				closeAction = () =>
				{
					TouchGuardManager.Guard("Header.Honor");
					if (rewardForNextPopup == null)
					{
						HudManager.Header.HonorAnimationBlocked = false;
					}
				};
				
				TouchGuardManager.Unguard("Header.Honor");
			}
			else
			{
				closeAction = () =>
				{
					if (rewardForNextPopup == null)
					{
						HudManager.Header.HonorAnimationBlocked = false;
					}
				};
			}
			
			GameObject popupPrefab = Resources.Load("Prefabs/City/FacilityLevelUp/CastleLevelUpFacilityPopup", typeof(GameObject)) as GameObject;
			GameObject popupGO = OpenOverlayObject(popupPrefab);
			UIMisc.ToForefront(popupGO, false);

			CastleLevelUpFacilityPopup popup = popupGO.GetComponent<CastleLevelUpFacilityPopup>();
			
			popup.SetAnchor(UIRootTransform);
			popup.UnlockedFacilities = unlockedFacilities;
			popup.SetCloseAction(closeAction);
			popup.LateOpen();
			// With a reward pending, closing opens the reward popup next; otherwise the overlay
			// closes here.
			popup.OnDialogClosed += () =>
				{
					if (rewardForNextPopup != null)
					{
						SpawnCastleLevelUpRewardPopup(rewardForNextPopup);
					}
					else
					{
						CloseOverlay(popupGO);
						BackgroundOperationActivated();
					}
				};
		}
		
		private void SpawnCastleLevelUpRewardPopup(GiftBundleListModel reward)
		{
			Action closeAction;
			
			if (TouchGuardManager.ContainsNGUIKey("Header.Honor"))
			{
				closeAction = () =>
				{
					TouchGuardManager.Guard("Header.Honor");
					HudManager.Header.HonorAnimationBlocked = false;
				};
				
				TouchGuardManager.Unguard("Header.Honor");
			}
			else
			{
				closeAction = () =>
				{
					HudManager.Header.HonorAnimationBlocked = false;
				};
			}
			
			GameObject popupPrefab = Resources.Load("Prefabs/City/FacilityLevelUp/CastleLevelUpRewardPopup", typeof(GameObject)) as GameObject;
			GameObject popupGO = OpenOverlayObject(popupPrefab);
			UIMisc.ToForefront(popupGO, false);

			CastleLevelUpRewardPopup popup = popupGO.GetComponent<CastleLevelUpRewardPopup>();

			popup.SetAnchor(UIRootTransform);
			popup.Reward = reward;
			popup.SetCloseAction(closeAction);
			popup.LateOpen();
			// Closing ends the whole level-up sequence: CloseOverlay, then ForceDisableOverlay and
			// input turned back on.
			popup.OnDialogClosed += () =>
				{
					CloseOverlay(popupGO);
					overlayEffectController.ForceDisableOverlay();
					EnableTapSensorOperation();
					
					BackgroundOperationActivated();
				};
			
			// A mailbox sync starts as soon as the popup is shown.
			StartCoroutine(MessageTransaction.SyncMailbox(false, onSyncMailboxFinished));
		}
		
		private void onSyncMailboxFinished(bool success)
		{
			// Only a successful sync refreshes the new mail count and saves dirty data.
			if (success)
			{
				presentBoxController.UpdateNewMailCount();

             	HeapManager.UpdateDirtyDao(false, null, true);
			}
		}
		
		public void AutoSpawnResident()
		{
			// This and the next three methods pass straight to the territory's resident
			// controller.
			territoryCtrl.ResidentCtrl.AutoSpawnResident();
		}

		public void SpawnCarpenterToMoveForBuilding(int destinationNodeID, Vector3 panelPos)
		{
			territoryCtrl.ResidentCtrl.SpawnCarpenterToMoveForBuilding(destinationNodeID, panelPos);
		}

		public void SpawnCarpenterToBuild(int destinationNodeID, Vector3 panelPos)
		{
			territoryCtrl.ResidentCtrl.SpawnCarpenterToBulid(destinationNodeID, panelPos);
		}

		public void ReleaseCarpenter(int destinationNodeID)
		{
			//　発端ユーザー(入力したプレイヤー)　が施設のキャンセルでGameObjectを消す
			territoryCtrl.ResidentCtrl.ReleaseCarpenter(destinationNodeID);
		}

		public void OpenFriendUI()
		{
			// The friend window is spawned new each time, and its layer is set to its parent's
			// layer; its close callback fades the overlay out.
			GameObject friendWindowPrefab = Resources.Load("Prefabs/Friend/FriendWindow") as GameObject;
			GameObject friendWindowObj = OpenOverlayObject(friendWindowPrefab);
			NGUITools.SetLayer(friendWindowObj, friendWindowObj.transform.parent.gameObject.layer);
			FriendWindow friendWindow = friendWindowObj.GetComponent<FriendWindow>();
			friendWindow.Open(() => { CloseOverlay(); });
		}

		// 商店ウィンドウを開く
		public void OpenShopUI()
		{
			// Reuses the cached shop window if it still exists, otherwise spawns it through the
			// overlay cycle. Its back action destroys it with CloseOverlay and resets the header
			// gem display afterwards.
			ShopWindow shopWnd = null;
			if(shopWndObj == null)
			{
				shopWndObj = OpenOverlayObject(prefabShopWindow);
				UIMisc.ToForefront(shopWndObj, false);
				shopWnd = shopWndObj.GetComponent<ShopWindow>();
				shopWnd.BgColorFilterActive = false;
				shopWnd.ShouldShowGemInfoBanner = true;

				shopWnd.BackAction = delegate() {
					CloseOverlay(
						shopWndObj,
						() => {
							HudManager.Header.ResetObject(Header.ObjectType.Gem);
						});
				};
			}
			else
			{
				shopWnd = shopWndObj.GetComponent<ShopWindow>();
			}
			shopWnd.Open();
		}

		/// <summary>
		/// アイテムショップのUIを開く
		/// </summary>
		public void OpenItemShopUI()
		{
			ShopWindow shopWnd = null;
			if (this.shopWndObj == null)
			{
				// When an overlay is already open, the shop goes straight onto the overlay layer
				// instead of through OpenOverlay, so there is no second DisableTapSensorOperation
				// and no new fade-in.
				if (overlayEffectController.IsOpened)
				{
					this.shopWndObj = CityUITools.SpawnPrefab(prefabShopWindow, overlayEffectController.OverlayLayer.transform);
					NGUITools.SetLayer(this.shopWndObj, this.overlayEffectController.OverlayLayer.layer);
					this.overlayEffectController.Overlay(true);
				}
				else
				{
					this.shopWndObj = this.OpenOverlayObject(this.prefabShopWindow);
				}

				UIMisc.ToForefront(this.shopWndObj, false);
				shopWnd = this.shopWndObj.GetComponent<ShopWindow>();
				shopWnd.BgColorFilterActive = false;
				shopWnd.ShouldShowGemInfoBanner = true;

				// Back closes every cached overlay dialog at once and turns input back on
				// immediately, not after the fade-out.
				shopWnd.BackAction = delegate()
				{
					CloseAllOverlays();
					EnableTapSensorOperation();
					HudManager.Header.ResetObject(Header.ObjectType.Gem);
				};
			}
			else
			{
                shopWnd = shopWndObj.GetComponent<ShopWindow>();
			}

			// Set on every call, so a reused shop window also opens on the item shop.
			shopWnd.InitialState = ShopWindow.DisplayState.ItemShop;
			shopWnd.Open();
		}
		

		public void OpenHelpUI()
		{
			WebViewManager.Instance.OpenHelp();
		}
		
		/// <summary>
		/// 「その他」ページを開く
		/// </summary>
		private void OpenOtherUI()
		{
			OtherWindow otherWnd;
			// Reuses the cached window while it exists; the back action destroys it through
			// CloseOverlay.
			if (otherWndObj == null)
			{
				otherWndObj = OpenOverlayObject(prefabOtherWindow);
				UIMisc.ToForefront(otherWndObj, false);
				otherWnd = otherWndObj.GetComponent<OtherWindow>();
                otherWnd.BackAction = delegate()
                {
                    CloseOverlay(otherWndObj);
                };
			}
			else
			{
				otherWnd = otherWndObj.GetComponent<OtherWindow>();
			}

			otherWnd.Open();
		}

		private void OpenCommunicationUI()
		{
			UserSettingDataEntry dataEntry = UserSetting.GetOrCreateUserSettingDaoEntry();
			// Calls OpenLobi directly when a skip-confirmation timestamp exists and that timestamp
			// plus 1209600000, in DateUtil.UnixTime() units, is still ahead of now; otherwise the
			// confirmation view opens on the overlay.
			if (dataEntry.SkipInterchangeConfirmationUpdatedAt.HasValue &&
					dataEntry.SkipInterchangeConfirmationUpdatedAt.Value + 1209600000L > DateUtil.UnixTime())
			{
				WebViewManager.Instance.OpenLobi();
			}
			else
			{
				GameObject interchangeConfirmationPrefab = Resources.Load("Prefabs/Other/Interchange/Interchange") as GameObject;
				GameObject interchangeGO = OpenOverlayObject(interchangeConfirmationPrefab);
				UIMisc.ToForefront(interchangeGO, false);
				InterchangeConfirmationSettingView interchangeSettingView = interchangeGO.GetComponent<InterchangeConfirmationSettingView>();
				interchangeSettingView.Initialize();
				interchangeSettingView.OnDialogClosed = () => { CloseOverlay(interchangeGO); };
				interchangeSettingView.Open();
			}
		}

		public void OpenPresentBoxUI()
		{
			// presentBoxController tests false when it was never set, as happens without a
			// signboard, or when its object was destroyed; in that case nothing opens.
			if(presentBoxController)
			{
				GameObject presentBoxPrefab = Resources.Load("Prefabs/City/MessageBox", typeof(GameObject)) as GameObject;
				GameObject presentBoxGO = OpenOverlayObject(presentBoxPrefab);
				
				PresentBoxView presentBoxView = presentBoxGO.GetComponent<PresentBoxView>();
				presentBoxView.SetAnchorParent(overlayEffectController.OverlayLayer.transform);
				presentBoxView.SetAnchor(overlayEffectController.OverlayLayer.transform);
				presentBoxView.SetOverlayController(overlayEffectController);
				presentBoxView.SetPresentBoxController(presentBoxController);
				
				// On close, the overlay closes, background operation is raised and the new mail
				// count is refreshed.
				presentBoxView.OnDialogClosed += () => 
					{
						CloseOverlay(presentBoxGO);
						BackgroundOperationActivated();
                        presentBoxController.UpdateNewMailCount();
					};
				presentBoxView.LateOpen();
			}
		}

		public void OpenNotificationDialog(Action onDismiss = null, Action onCommunicationStart = null, Action onCommunicationDone = null)
		{
			// Fetches the newest information time in parallel with the web view;
			// SyncInformationTimeCallback stores it.
			StartCoroutine(MessageTransaction.GetNewestInformationTime(SyncInformationTimeCallback));
			
			TouchGuardManager.Guard(GetType().Name + ".NotificationDialog");

			WebViewManager.Instance.OpenNotificationDialog(webView =>
			{
				TouchGuardManager.Unguard(GetType().Name + ".NotificationDialog");

				if (onDismiss != null)
				{
					onDismiss();
				}
			}, onCommunicationStart, onCommunicationDone);
		}
		
		public void OpenCBTSurveyDialog()
		{
			TouchGuardManager.Guard(GetType().Name + ".CBTSurvey");

			WebViewManager.Instance.OpenCBTSurveyDialog(webView =>
			{
				TouchGuardManager.Unguard(GetType().Name + ".CBTSurvey");
			});
		}

		private void SyncInformationTimeCallback(long latestInformationTime)
		{
			UserModel userModel = ModelFacade.Get<UserModel>();
			// The same time goes into both fields, and data is saved only when dirty data exists.
			userModel.LatestInformationTime = latestInformationTime;
			userModel.LatestInformationTimeChecked = latestInformationTime;
			
			if (HeapManager.IsDirtyDaoExists)
			{
				HeapManager.UpdateDirtyDao(false, null, true);
			}
		}

		public int GetNewMailCount()
		{
			int newMailCount = 0;
			// Falls back to 0 new mails, and below to no new notification, when there is no
			// present box controller.
			if(presentBoxController)
			{
				newMailCount = presentBoxController.NewMailCount;
			}
			
			return	newMailCount;
		}

		public bool HasNewNotification()
		{
			bool hasNewNotification = false;
			if(presentBoxController)
			{
				hasNewNotification = presentBoxController.HasNewNotification;
			}
			
			return	hasNewNotification;
		}

		/// <summary>
		/// 進化素材のUIを開く
		/// </summary>
		public void OpenEvolutionMaterialsUI()
		{
			// The first call spawns the window, onto the open overlay layer or through
			// OpenOverlayObject, and opens it. Later calls reactivate the same window, show it and
			// register it with HistoryManager again.
			if (evolutionMaterialsWindow == null)
			{
				GameObject assetObj = null;
				if (overlayEffectController.IsOpened)
				{
					assetObj = CityUITools.SpawnPrefab(this.prefabEvolutionItemsUI, overlayEffectController.OverlayLayer.transform);
					NGUITools.SetLayer(assetObj, this.overlayEffectController.OverlayLayer.layer);
					this.overlayEffectController.Overlay(true);
				}
				else
				{
					assetObj = this.OpenOverlayObject(this.prefabEvolutionItemsUI);
				}
				
				UIMisc.ToForefront(assetObj, false);
				evolutionMaterialsWindow = assetObj.GetComponent<CityDialogBase>();
				evolutionMaterialsWindow.SetAnchor(UIRootTransform);
				
				// Closing destroys all cached overlay dialogs and turns input back on.
				evolutionMaterialsWindow.OnDialogClosed += () => 
				{
					CloseAllOverlays();
					EnableTapSensorOperation();
				};
                evolutionMaterialsWindow.LateOpen();
			}
			else
			{
				evolutionMaterialsWindow.gameObject.SetActive(true);
				evolutionMaterialsWindow.Show();
				
				HistoryManager.PushBackableElem(evolutionMaterialsWindow);
			}
		}
		
		/// <summary>
		/// 所持アイテムページを開く
		/// </summary>
		public void OpenInventoryItemsUI()
		{
			// Follows the pattern of OpenEvolutionMaterialsUI, except that a reused window reopens
			// through Open and is not registered with HistoryManager again.
			if (inventoryWindow == null)
			{
				GameObject assetObj = null;
				if (overlayEffectController.IsOpened)
				{
					assetObj = CityUITools.SpawnPrefab(this.prefabInventoryItemsUI, overlayEffectController.OverlayLayer.transform);
					NGUITools.SetLayer(assetObj, this.overlayEffectController.OverlayLayer.layer);
					this.overlayEffectController.Overlay(true);
				}
				else
				{
					assetObj = this.OpenOverlayObject(this.prefabInventoryItemsUI);
				}
				
				UIMisc.ToForefront(assetObj, false);
				inventoryWindow = assetObj.GetComponent<InventoryWindow>();
				inventoryWindow.SetAnchor(UIRootTransform);

				inventoryWindow.BackAction += () =>
				{
					CloseAllOverlays();
					EnableTapSensorOperation();
				};
				inventoryWindow.Open();
			}
			else
			{
				inventoryWindow.gameObject.SetActive(true);
				inventoryWindow.Open();
			}
		}
		
		public void HideInventoryItemsUI(Action onHideFinished = null)
		{
			if (inventoryWindow != null)
			{
			}
		}
		
		public void DisableInventoryItemsUI()
		{
			if (inventoryWindow != null)
			{
				// Hides the window without destroying it, so the next OpenInventoryItemsUI reuses
				// the same instance.
				inventoryWindow.gameObject.SetActive(false);
			}
		}

		public void OpenGemShop()
		{
			// Spawned new each time, with input blocked, no close on an outside click and a close
			// button. Closing fades the overlay and resets the gem highlight that is set at the
			// end of this method.
			GameObject gemShopObj = OpenOverlayObject(prefabGemShopDialog);
			UIMisc.ToForefront(gemShopObj, false);
			GemShopDialog gemShopDialog = gemShopObj.GetComponent<GemShopDialog>();
			gemShopDialog.DestroyOnClose = true;
			gemShopDialog.BlockInput = true;
			gemShopDialog.CloseOnClickOutOfArea = false;
			gemShopDialog.ShowCloseButton = true;
			gemShopDialog.SetOnCloseCallBack(() => { CloseOverlay(gemShopObj, () => {HudManager.Header.ResetObject(Header.ObjectType.Gem); }); });
			gemShopDialog.Open();
			HudManager.Header.HighlightObject(Header.ObjectType.Gem);
		}

		public void OpenAppReviewPrompt()
		{
			GameObject overlay = OpenOverlayObject(prefabAppReviewPrompt);
			UIMisc.ToForefront(overlay, false);
			CityDialogBase appReviewPrompt = overlay.GetComponent<CityDialogBase>();
			appReviewPrompt.SetAnchor(UIRootTransform);
			appReviewPrompt.OnDialogClosed += () => { CloseOverlay(overlay); };
			appReviewPrompt.Open();
		}

		public void OpenInviteCodePostView()
		{
			GameObject inviteCodePostViewPrefab = Resources.Load("Prefabs/Common/InviteCodePostView") as GameObject;
			GameObject inviteCodePostViewObject = OpenOverlayObject(inviteCodePostViewPrefab);
			UIMisc.ToForefront(inviteCodePostViewObject, false);

			InviteCodeRetriever inviteCodeRetriever = new InviteCodeRetriever();
			InviteCodePostView inviteCodePostView = inviteCodePostViewObject.GetComponent<InviteCodePostView>();
			Action closeListener = delegate {inviteCodePostView.Close();};
			inviteCodePostView.Initialize(inviteCodeRetriever, closeListener);
			inviteCodePostView.OnDialogClosed += () => { CloseOverlay(inviteCodePostViewObject); };
			inviteCodePostView.Open();
		}

		public GameObject OpenOverlayObject(GameObject prefab)
		{
			// Spawns the prefab under the overlay layer and runs the overlay opening steps; the
			// caller gets the instance to wire up and later pass to CloseOverlay.
			GameObject overlayObject = CityUITools.SpawnPrefab(prefab, overlayEffectController.OverlayLayer.transform);
			OpenOverlay(overlayObject);
			return overlayObject;
		}

		private void OpenOverlay(GameObject overlayObject)
		{
			// Turns off pointer and camera input, moves the object and its children to the overlay
			// layer, and fades the overlay in.
			DisableTapSensorOperation();
			NGUITools.SetLayer(overlayObject, overlayEffectController.OverlayLayer.layer);
			overlayEffectController.Overlay(true);
			overlayEffectController.OverlayEffect(true, overlayObjOpenCloseTime);	
		}

		public void CloseOverlay(GameObject obj = null, Action onOverlayEffectOutedAction = null)
		{
			// The teardown runs only when OnOverlayEffectOuted fires: destroy obj if given, hide
			// the overlay, run the caller's action, turn input back on, raise
			// BackgroundOperationActivated. Code that needs the dialog gone must go in the
			// callback, not after this call.
			overlayEffectController.OverlayEffect(false, overlayObjOpenCloseTime);
			overlayEffectController.OnOverlayEffectOuted += () =>
				{
					if (obj != null)
					{
						Destroy(obj);
					}
					
					overlayEffectController.Overlay(false);

					if (onOverlayEffectOutedAction != null)
					{
						onOverlayEffectOutedAction();
					}
					EnableTapSensorOperation();
					
					BackgroundOperationActivated();
				};
		}

		public void CloseAllOverlays()
		{
			// Like CloseOverlay, but after the fade-out it destroys the three cached dialogs and
			// force-disables the overlay. It runs no caller action and does not turn input back
			// on; its callers do that themselves.
			overlayEffectController.OverlayEffect(false, overlayObjOpenCloseTime);
			overlayEffectController.OnOverlayEffectOuted += () =>
				{
					DestroyAllOverlayDialog();
					overlayEffectController.ForceDisableOverlay();
					BackgroundOperationActivated();
				};
		}

		private void DestroyAllOverlayDialog()
		{
			// Only the inventory, evolution material and shop windows are destroyed here; other
			// overlay objects are left to their own CloseOverlay calls.
			if(inventoryWindow != null)
			{
				Destroy(inventoryWindow.gameObject);
			}

			if(evolutionMaterialsWindow != null)
			{
				Destroy(evolutionMaterialsWindow.gameObject);
			}

			if(shopWndObj != null)
			{
				Destroy(shopWndObj.gameObject);
			}
		}


        public static float GetFixedPosZ(float posY)
        {
            /*タッチしたオブジェクトの手前と奥を判断するためのメソッドです
             *　CameraManager.ChangePositionFromRangeのメソッドを参考にしました*/
            float fixedY = posY * 1.5f;
            // A linear map z = 1.5y − 10: posY 2 gives −7 and posY 4 gives −4, so a higher y
            // always gives a larger z.
            return fixedY - 10f;
        }

        public void Zoomout()
        {
            cameraManager.Zoomout();
        }

        public void RecoverStamina()
        {
			// Its close callback fades the overlay out, then resets the stamina and gem header
			// displays.
			GameObject recoverStaminaObj = OpenOverlayObject(prefabRecoverStamina);
			RecoverStamina recoverStamina = recoverStaminaObj.GetComponent<RecoverStamina>();
			recoverStamina.Initialize(RecoverStaminaMessageMode.Normal, 
			                         UIRootTransform, () => {CloseOverlay(recoverStaminaObj, () => { HudManager.Header.ResetObject(Header.ObjectType.Stamina);HudManager.Header.ResetObject(Header.ObjectType.Gem);});});
        }


		public void EmployCarpenter(EmployCarpenterMessageMode messageMode, FacilityPanel facilityPanel = null, int facilityIDForBuild = -1)
		{
			// The header button passes only the Normal mode, leaving no panel and -1 as the build
			// ID. After the overlay closes, the carpenter, gem, money and rank displays are reset.
			GameObject employCarpenterObj = OpenOverlayObject(prefabEmployCarpenter);
			EmployCarpenter carpenter = employCarpenterObj.GetComponent<EmployCarpenter>();
			carpenter.Initialize(messageMode, 
			                     UIRootTransform, 
			                     () => {CloseOverlay(employCarpenterObj, () => 
				                        {HudManager.Header.ResetObject(Header.ObjectType.Carpenter);
				                         HudManager.Header.ResetObject(Header.ObjectType.Gem);
				                         HudManager.Header.ResetObject(Header.ObjectType.MoneyAndMeterial);
				                         HudManager.Header.ResetObject(Header.ObjectType.Rank);
				});
			},
				facilityPanel,
				facilityIDForBuild);
		}

		public void CompleteConstruction(FacilityPanel facilityPanel, Action onOverlayClosed)
		{
			GameObject completeConstructionObj = OpenOverlayObject(prefabCompleteConstruction);
			CompleteConstruction completeConstruction = completeConstructionObj.GetComponent<CompleteConstruction>();
			// Gives the dialog the ShopCompleteConstruction component from this GameObject. After
			// the fade-out, the caller's onOverlayClosed runs, if given, and then the gem display
			// resets.
			completeConstruction.Initialize(facilityPanel,
			                                UIRootTransform,
			                                gameObject.GetComponent<ShopCompleteConstruction>(),
			                                () => {CloseOverlay(completeConstructionObj, 
			                                                    () => 
				                                                {if (onOverlayClosed != null)
				                                                 {
								                                                onOverlayClosed();
															                 }
															                 HudManager.Header.ResetObject(Header.ObjectType.Gem);
				                                                }
			                                                );
			                      });
		}

		public void CanNotConstruct(FacilityLevelMasterEntry facilityLevelMasterEntry)
		{
			GameObject canNotConstructObj = OpenOverlayObject(prefabCanNotConstruct);
			CanNotConstruct canNotConstruct = canNotConstructObj.GetComponent<CanNotConstruct>();
			// The close callback reports whether the player chose to go to battle. If so, once the
			// overlay has faded and the header is reset, the footer hides and the scene switches
			// to WorldScenario.
			canNotConstruct.Initialize(facilityLevelMasterEntry,
			                           UIRootTransform,
			                           (isToBattle) => {CloseOverlay(canNotConstructObj, 
			                                                () => 
			                                                {HudManager.Header.ResetObject(Header.ObjectType.Rank);
											                 HudManager.Header.ResetObject(Header.ObjectType.Carpenter);
											                 HudManager.Header.ResetObject(Header.ObjectType.MoneyAndMeterial);
											                 if (isToBattle)
											                 {
		                                                         HudManager.Footer.Hide(()=>{SceneSwitcher.SwitchScene(Scenes.WorldScenario);});
											                 }
			                                                });
			                      });
		}

		public void StopConstruction(FacilityPanel facilityPanel, Action onOverlayClosed)
		{
			GameObject stopConstructionObj = OpenOverlayObject(prefabStopConstruction);
			StopConstruction stopConstruction = stopConstructionObj.GetComponent<StopConstruction>();
			// After the overlay closes, only the money and rank displays are reset.
			stopConstruction.Initialize(facilityPanel,
			                            UIRootTransform,
			                            () => {CloseOverlay(stopConstructionObj,
			                                                () =>
				                                                {
				                                                	HudManager.Header.ResetObject(Header.ObjectType.MoneyAndMeterial);
				                                                	HudManager.Header.ResetObject(Header.ObjectType.Rank);
				                                                }
			                                        );
			                      });
		}

		#endregion

		/// <summary>
		/// 期間中のイベントを初期化する
		/// </summary>
		private void InitializeEvents()
		{
			// 起動時に取得した期間中のEventScheduleを取得
			List<EventSchedule> eventSchedules = EventDirector.InitializeAndRetrieveOpenEventSchedules();

			// 期間中かつDeliverStop = FALSEのイベントが存在しない場合
			if (eventSchedules == null || eventSchedules.Count == 0)
			{
				Debug.Log("Event is not opened.");
				return;
			}

			// 期間中かつDeliverStop = FALSEのイベントが存在する場合
			foreach (EventSchedule eventSchedule in eventSchedules)
			{
				Debug.Log(string.Format("Event is opened [ids={0}]", eventSchedule.EventID.ToString()));
			}

			// Reached only with at least one open event; with none, the footer's event state is
			// left as it was.
			HudManager.Footer.RefreshEventCondition(eventSchedules);
		}
	}
}
