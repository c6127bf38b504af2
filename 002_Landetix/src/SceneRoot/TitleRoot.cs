/*
 * Runs the title scene from startup to the game switch. Start registers one-shot per-frame
 * observers and launches GetInitializer, which applies device settings, checks Google Play
 * services, builds the login job composer, tears down singletons, and then takes one of three
 * paths: quit, title-only display, or the full login run with progress and loading effects. The
 * start button leads through the terms-of-use dialog or the account-linkage flow into
 * WaitNextScene, which finishes asset and post-login work before switching scenes. The dialog
 * openers pair touch-guard keys with show and hide effects and the input mask collider, so taps
 * are blocked while an effect plays.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using TeldaRel;
using TeldaRel.Transaction;
using TeldaRel.DeAL;
using TeldaRel.Scene;
using TeldaRel.AssetBundle;
using TeldaRel.Localize;
using Landetix.GameComponent.AccountLinkage;
using Landetix.GameComponent.Login;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.TabletBackground;
using Landetix.GameComponent.Title;
using Landetix.GameComponent.Title.Platform;
using Landetix.GameComponent.Title.ProgressBar;
using Landetix.GameComponent.Title.ExitWarField;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Other;
using Landetix.GameComponent.Hud;
using Landetix.Library;
using Landetix.Model;
using Landetix.Model.Shop;
using Landetix.Model.Inventory;
using Landetix.Model.UserSetting;
using Landetix.Dao.PlayerData;
using UniRx;
using UniRx.Triggers;
using MiniJSON;

namespace Landetix.SceneRoot
{
	/// <summary>
	/// Implements the back-key interface so that, once EnterEffectAndWaitBackKey pushes this object
	/// into the history manager, a back press reaches Back and opens the quit dialog.
	/// </summary>
	public class TitleRoot : SceneRoot, IBackKeyAcceptable
	{
		/// <summary>
		/// Guard key shared by the start tap, the terms dialog and the dialog effects. Each release
		/// first checks ContainsNGUIKey, so whichever callback fires second finds the key gone and
		/// skips the unguard.
		/// </summary>
		private const string TapToStartGuardKey = "Title.TapToStart";

		[SerializeField]
		private UIButton debugButton;

		[SerializeField]
		private Collider inputMaskCollider;

		[SerializeField]
		private UILabel playerIdLabel;

		[SerializeField]
		private UILabel versionLabel;

		[SerializeField]
		private ExitWarFieldController exitWarFieldController;

		[SerializeField]
		private Transform uiRootTransform;

		[SerializeField]
		private AccountLinkageButtonController accountLinkageButtonController;

		/// <summary>
		/// Assigned once in GetInitializer and null before that. IsTitleOnlyMode reports false
		/// while it is null, but WaitNextScene reads it without a null check.
		/// </summary>
		private JobComposer loginJobComposer;

		private LoadingIndicator loadingIndicator;

		/// <summary>
		/// Stays null until the title load job succeeds. Start's first observer clears it again if
		/// the bank settles in any status other than READY, which is why every sound call checks
		/// for null first.
		/// </summary>
		private AudioBank seBank;

		private string seBankName = "PreloadAudioResources";

		[SerializeField]
		private GameObject deviceChangeViewPrefab;

		private TitleTransitionController transitionController;

		[SerializeField]
		private PlatformController platformController;

		[SerializeField]
		private ProgressBarController progressBarController;

		[SerializeField]
		private Transform downloadingProgressParent;

		/// <summary>
		/// Set by the callback passed to LoginJobCreator. Start's observer and
		/// WaitGetMasterDoneRoutine both poll it each frame.
		/// </summary>
		private bool isGetMasterDone;

		/// <summary>
		/// The empty starting handler means Invoke in WaitGetMasterDoneRoutine never meets a null
		/// delegate. InitializeUserSetting adds the exit war field's handler.
		/// </summary>
		private event Action getMasterDone = () => {

		};

		public bool IsTitleOnlyMode
		{
			get
			{
				return loginJobComposer != null && loginJobComposer.IsOnlyTitle;
			}
		}

		public TitleRoot()
		{
		}

		/// <summary>
		/// Directory under persistent data that holds marker files for actions meant to run only
		/// once.
		/// </summary>
		private string ExecutedFileBaseDir
		{
			get
			{
				return Path.Combine(Application.persistentDataPath, "executed/base");
			}
		}

		/// <summary>
		/// Once this file exists, PushNotificationSettingRoutine skips its block-then-accept
		/// sequence.
		/// </summary>
		private string BlockPushNotificationExecutedFilePath
		{
			get
			{
				return Path.Combine(ExecutedFileBaseDir, "BlockPushNotificationFile");
			}
		}

		protected override void Start()
		{
			// Waits until seBank is assigned and reports READY, DISABLE or ERROR, then fires once.
			// Any status except READY is logged and the bank is dropped. AddTo ends the
			// subscription when the game object is destroyed.
			this.UpdateAsObservable().Where(_ => seBank != null).SkipWhile(_ => seBank.Status != AudioPartStatus.READY && seBank.Status != AudioPartStatus.DISABLE && seBank.Status != AudioPartStatus.ERROR).Take(1).Subscribe(_ =>
			{
				if(seBank.Status != AudioPartStatus.READY)
				{
					Debug.LogError("Invalid SoundBank Status : " + seBank.Status);
					seBank = null;
				}
			}).AddTo(this.gameObject);

			// Starts the enter effect on the first frame after the master-data flag turns true.
			// The effect also registers the back-key target.
			this.UpdateAsObservable().Where(_ => isGetMasterDone == true).Take(1).Subscribe(_ =>
			{
				Observable.FromCoroutine(() => this.EnterEffectAndWaitBackKey()).Subscribe();
			}).AddTo(this.gameObject);

			// Runs InitializeUserSetting once, on the first frame that user setting data is
			// available.
			this.UpdateAsObservable().Where(_ => UserSetting.GetUserSettingData() != null).Take(1).Subscribe(_ =>
			{
				InitializeUserSetting();
			}).AddTo(this.gameObject);

			this.StartCoroutine(GetInitializer());

			// The title scene runs at 30 fps. OnSceneUnloadStarted restores the game's own frame
			// rate.
			Application.targetFrameRate = 30;
		}

		protected override void Initialize()
		{
			base.Initialize();

			HudManager.SetCameraActive(false);
		}

		protected override void OnSceneUnloadStarted()
		{
			// Stops the continuous collection that GetInitializer starts before the login run.
			Singleton<GameGC>.Instance.StopContinuousCollection();
			Application.targetFrameRate = GameTargetFps.Value;
		}

		/// <summary>
		/// Waits on the wait object returned by DestroySingletons. A failure is only logged, so the
		/// caller always continues. If the manager object is not found, the coroutine just yields
		/// one frame.
		/// </summary>
		private IEnumerator DestroySingletonManager(bool isReboot)
		{
			// シーンの遷移前にすべてのシングルトンを破棄
			string singletonManagerName = SingletonManager.ObjName;
			GameObject singletonManagerObj = GameObject.Find(singletonManagerName);
			if (singletonManagerObj != null)
			{
				SingletonManager singletonManager = singletonManagerObj.GetComponent<SingletonManager>();
				IWaitObject waitObj = singletonManager.DestroySingletons(isReboot);
				while (!waitObj.IsDone)
				{
					yield return null;
				}
				if (!waitObj.IsSuccess)
				{
					Debug.LogError(waitObj.ErrorObj);
				}
			}

			yield return null;
		}

		private IEnumerator CheckGooglePlayServiceAvailability()
		{
			// Queries Google Play services through JNI. The status constants are read from
			// ConnectionResult at runtime, and every Java handle is disposed before any dialog is
			// shown.
			AndroidJavaClass classObj = new AndroidJavaClass("com.google.android.gms.common.GooglePlayServicesUtil");
			AndroidJavaClass contextClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject context = contextClass.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaClass errorCodeClass  = new AndroidJavaClass("com.google.android.gms.common.ConnectionResult");
			int status = classObj.CallStatic<int>("isGooglePlayServicesAvailable", context);
			Debug.Log("Google play services status = " + status);
			int SUCCESS = errorCodeClass.GetStatic<int>("SUCCESS");
			int SERVICE_MISSING = errorCodeClass.GetStatic<int>("SERVICE_MISSING");
			int SERVICE_VERSION_UPDATE_REQUIRED = errorCodeClass.GetStatic<int>("SERVICE_VERSION_UPDATE_REQUIRED");
			int SERVICE_DISABLED = errorCodeClass.GetStatic<int>("SERVICE_DISABLED");
			int SERVICE_INVALID = errorCodeClass.GetStatic<int>("SERVICE_INVALID");
			classObj.Dispose();
			classObj = null;
			contextClass.Dispose();
			contextClass = null;
			context.Dispose();
			context = null;
			errorCodeClass.Dispose();
			errorCodeClass = null;
			// Known failure codes map to their own text keys; any other code uses the
			// unknown-error text.
			if (status != SUCCESS)
			{
				Debug.LogError("Google play services is unavailable. reason:" + status);
				string errorDlgTitle = Text.Get("platformservice.googleplayservice_title");
				string errorDlgMessage = string.Empty;
				if (status == SERVICE_MISSING)
				{
					errorDlgMessage = Text.Get("platformservice.googleplayservice_missing");
				}
				else if (status == SERVICE_VERSION_UPDATE_REQUIRED)
				{
					errorDlgMessage = Text.Get("platformservice.googleplayservice_update_required");
				}
				else if (status == SERVICE_DISABLED)
				{
					errorDlgMessage = Text.Get("platformservice.googleplayservice_disabled");
				}
				else if (status == SERVICE_INVALID)
				{
					errorDlgMessage = Text.Get("platformservice.googleplayservice_invalid");
				}
				else
				{
					errorDlgMessage = Text.Get("platformservice.googleplayservice_unknown_error");
				}
				AlertDialog dlg = AlertDialog.OpenOk(null, errorDlgTitle, errorDlgMessage, null, false, null, null, null, true);
				while(dlg.IsOpen)
				{
					yield return null;
				}
				// After the dialog closes, the method asks the app to quit and then loops forever.
				// This keeps the caller's yield from ever resuming into the rest of
				// initialization.
				Application.Quit();
				while(true)
				{
					yield return new WaitForSeconds(1000.0f);
				}
			}
			else
			{
				Debug.Log("CheckPlatformServicesStatus success");
			}
			yield break;
		}

		private static void ViewGameScene()
		{
			//	enter Game scene
			TitleNextScene titleNextScene = new TitleNextScene();
			titleNextScene.Dispatch();
		}

		private IEnumerator OpenCBTEndWarning()
		{
			// The guard is released either when the dialog effect ends or when the dialog opens,
			// whichever comes first. The key check stops a second unguard.
			TouchGuardManager.Guard(TapToStartGuardKey);

			yield return StartCoroutine(this.transitionController.StopLoading(null));
			StartCoroutine(this.transitionController.ShowDialogEffect2(() =>
			{
				if (TouchGuardManager.ContainsNGUIKey(TapToStartGuardKey))
				{
					TouchGuardManager.Unguard(TapToStartGuardKey);
				}
			}));
			CBTEndWarningDialog dialog = CBTEndWarningDialog.MakeDialog(null);
			dialog.OnDialogOpened += () =>
			{
				if (TouchGuardManager.ContainsNGUIKey(TapToStartGuardKey))
				{
					TouchGuardManager.Unguard(TapToStartGuardKey);
				}
			};
			dialog.Open();
			yield return 0;
		}

		/// <summary>
		/// Plays the quit effect with the first-login flag, then clears that flag. It stamps the
		/// registration time with the server time when it is still zero, and opens a communicating
		/// indicator or interrupts the close of an existing one.
		/// </summary>
		private IEnumerator OpenMask()
		{
			UserModel userModel = ModelFacade.Get<UserModel>();

			yield return StartCoroutine(this.transitionController.QuitEffect(userModel.IsFirstLogin));

			//	FirstLogin操作を終了させる。
			if (userModel.IsFirstLogin)
			{
				userModel.IsFirstLogin = false;
			}

			//	RegistDateTime操作を終了させる。
			if (userModel.RegisterDateTime == 0)
			{
				userModel.RegisterDateTime = ServerTime.Timestamp;
			}

			if (loadingIndicator == null)
			{
				this.loadingIndicator = LoadingIndicator.Open(this.uiRootTransform, false, LoadingIndicatorTextType.Communicating);
			}
			else
			{
				loadingIndicator.InterruptClose();
			}

			yield return null;
		}

		private IEnumerator GetInitializer()
		{
			// ----------------- 端末の性能に応じた設定を行う -----------------
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			if (DeviceSpec.CheckVersion("4.4"))
			{ // 4.4.0以降
				// If your application is configured as fullscreen (see PlayerSettings),
				// the status bar will disappear at startup but reappear if the user
				// touches an area of the screen where the operating system expects the standard UI to appear.
				// Set to false to prevent this behaviour.
				Screen.fullScreen = false;
			}

			// Must be fetched before any effect coroutine or dialog handler in this class runs,
			// because all of them dereference it.
			this.transitionController = this.GetComponent<TitleTransitionController>();

			DeviceSpec.SetupSettingsBasedOnDeviceSpec();
			// Blocks here until the availability check finishes. On failure the check never
			// returns, so initialization stops.
			yield return StartCoroutine("CheckGooglePlayServiceAvailability");

			// ----------------- マスターのダウンロード -----------------------
			TransactionSetting.EnableAssetMaster = true;

			// タイトルの起動パラメータを取得
			TitleSceneParam titleSceneParam = SceneSwitcher.GetAndDestroyParam<TitleSceneParam>();

			this.isGetMasterDone = false;
			// Flips the flag once. Later calls leave it true.
			Action onGetMasterDone = () =>
			{
				if (!this.isGetMasterDone)
				{
					this.isGetMasterDone = true;
				}
			};

			JobListProgressNotifier jobListProgressNotifier = new JobListProgressNotifier();
			progressBarController.Initialize(jobListProgressNotifier);
			// The composer decides the quit, title-only and hidden-command modes. It reports job
			// progress through the notifier that drives the progress bar.
			this.loginJobComposer = LoginJobCreator.Create(titleSceneParam, onGetMasterDone, jobListProgressNotifier, this.transitionController, null, null, null);

			if (this.loginJobComposer.IsHiddenCommand)
			{
				Transform deviceChangeButton = this.transform.FindChild("UI Root/ButtonParent/DeviceChangeButton");
				UIWidget deviceChangeWidget = deviceChangeButton.gameObject.GetComponent<UIWidget>();
				// Hidden-command mode hides the device-change button by setting its alpha to zero.
				// The button stays in the hierarchy.
				deviceChangeWidget.alpha = 0.0f;
			}

			InventoryModel.Initialize();

			yield return null;

			// シーンの遷移前にすべてのシングルトンを破棄
			yield return StartCoroutine(DestroySingletonManager(true));

			// In quit mode the singletons are destroyed a second time with reboot false. If the
			// client version is unmatched, the store page opens first, when a URL exists.
			if (this.loginJobComposer.IsQuit)
			{
				// 終了
				yield return StartCoroutine(DestroySingletonManager(false));
				if (loginJobComposer.IsUnmatchedClientVersion)
				{
					string url = AppStoreSetting.GetStoreUrl();
					if (url != null)
					{
						Application.OpenURL(url);
					}
				}
				Application.Quit();
				yield break;
			}

			// Title-only mode never runs the login jobs. It fills in the labels, removes the exit
			// war field and plays the enter effect, or the hidden-command view instead. The info
			// and feedback buttons are hidden unless the account is denied.
			if (this.loginJobComposer.IsOnlyTitle)
			{
				if (this.loginJobComposer.IsAccountDeny == false)
				{
					this.HideInfoAndFeedbackButton();
				}

				this.versionLabel.text = "Ver 21.2.1";

				// "D9" pads the player id to nine digits, so 1234 is shown as "000001234".
				this.playerIdLabel.text = Text.Get("title.id", SakashoLoginSetting.PlayerId.ToString("D9"));
				yield return null;

				if(exitWarFieldController != null)
				{
					Destroy(exitWarFieldController.gameObject);
				}

				if (!this.loginJobComposer.IsHiddenCommand)
				{
					// 遷移系の演出
					yield return StartCoroutine(this.transitionController.EnterEffect(false));
				}else{
					StartCoroutine(this.transitionController.ShowHiddenCommandMode());
				}
				yield break;
			}

			// Starts continuous collection only on the login path. OnSceneUnloadStarted stops it.
			Singleton<GameGC>.Instance.StartContinuousCollection(10.0f);

			//Common Background Manager
			Debug.Log("--------------------- common background manager");
			TabletBackgroundManager.Display();
			
			// ログインシーケンス実行
			this.loginJobComposer.Run();
			
			UniRx.IObservable<UniRx.Unit> progressStream = Observable.FromCoroutine(() => this.loginJobComposer.GetStartProgressEnumerator());
			
			UniRx.IObservable<UniRx.Unit> effectStream = Observable.FromCoroutine(() => this.transitionController.LoadingEffect()).Take(1);
			
			Observable.WhenAll(
				progressStream,
				effectStream
			).Subscribe(_ => {
				Debug.Log("<color=green> WhenAll Done </color>");
			});
			
			// Waits for the title load job. On failure it logs and stops, so the bank, inquiry
			// check, master-data wait and currency check never run.
			yield return new WaitWhile(() => !this.loginJobComposer.TitleLoadJob.IsDone);
			
			if(!this.loginJobComposer.TitleLoadJob.IsSuccess)
			{
				//Loading Failed
				Debug.LogError(this.loginJobComposer.TitleLoadJob.ErrorObj);
				yield break;
			}
			
			if(this.seBank == null)
			{
				// The bank is fetched only after the title load succeeds. Start's first observer
				// then watches its status.
				this.seBank = AudioControlManager.AudioProject.GetBank(seBankName);
			}
			
			// The inquiry check runs on its own and does not hold up initialization.
			Observable.FromCoroutine(() => GetInquiriesRoutine())
				.FirstOrDefault()
				.Subscribe();

			StartCoroutine(WaitGetMasterDoneRoutine());

            // Stops before notification setup if any gem product fails the currency check. The
            // quit dialog is already open at that point.
            if (CheckCurrencyCode() == false)
            {
                yield break;
            }

            var localNotificationManager = Singleton<LocalNotificationManager>.Instance;
            localNotificationManager.Setup();
            
            yield return null;
		}

		/// <summary>
		/// Fills the labels, wires the exit war field to the master-data event, initializes the
		/// platform controller and signs in, hands the mask and dialog callbacks to the
		/// account-linkage button, and starts push-notification setup.
		/// </summary>
		private void InitializeUserSetting()
		{
			this.versionLabel.text = "Ver 21.2.1";
			this.playerIdLabel.text = Text.Get("title.id", SakashoLoginSetting.PlayerId.ToString("D9"));

			if(exitWarFieldController != null)
			{
				var exitWarField = gameObject.AddComponent<ExitWarField>();
				this.exitWarFieldController.Initialize(uiRootTransform.GetComponent<UIRoot>(), exitWarField, this.transitionController, this.seBank);

				// Queued on getMasterDone, so the field is told about the master data only when
				// WaitGetMasterDoneRoutine invokes the event.
				getMasterDone += () => exitWarField.OnGetMasterDone();

				exitWarField.Process();
			}

			if(this.platformController != null)
			{
				var platformGamesWrapper = gameObject.AddComponent<PlatformGamesWrapper>();
				this.platformController.Initialize(DeviceInformation.GetPlatform(), platformGamesWrapper, UserSetting.GetOrCreateUserSettingDaoEntry());
				this.platformController.TryToSignInWithUserSettings();
			}

			this.accountLinkageButtonController.Initialize(
				this.GetEnableInputMaskColliderAction(),
				this.GetDisableInputMaskColliderAction(),
				this.GetBeforeOpenDialogAction(),
				this.GetAfterCloseDialogAction()
			);

			Observable.FromCoroutine(() => PushNotificationSettingRoutine())
				.FirstOrDefault()
				.Subscribe();
		}

		/// <summary>
		/// Does nothing when the notification setting is off. Otherwise it runs accept. If the
		/// marker is missing, it then runs block and accept again, each one frame apart, and writes
		/// the marker once both jobs report done, whatever their result.
		/// </summary>
		private IEnumerator PushNotificationSettingRoutine()
		{
			// プッシュ通知の設定
			UserSettingDataEntry userSettingDataEntry = UserSetting.GetOrCreateUserSettingDaoEntry();

			if (userSettingDataEntry.NotificationPNOn)
			{
				// プッシュ通知受け取り設定
				IJob acceptPNJob = new AcceptPushNotificationJob("AcceptPushNotification");
				JobManager.Run(acceptPNJob);

				while (!acceptPNJob.IsDone)
				{
					yield return null;
				}

				if (!File.Exists(BlockPushNotificationExecutedFilePath))
				{
					// プッシュ通知受け取らない設定
					yield return null;

					IJob blockJob = new BlockPushNotificationJob("BlockPushNotification");
					JobManager.Run(blockJob);

					while (!blockJob.IsDone)
					{
						yield return null;
					}

					// プッシュ通知受け取る設定（SAKASHOサーバーへの受け取りフラグの送信忘れ、リトライ対策）
					yield return null;

					IJob acceptPNJob2 = new AcceptPushNotificationJob("AcceptPushNotification");
					JobManager.Run(acceptPNJob2);

					while (!acceptPNJob2.IsDone)
					{
						yield return null;
					}

					yield return null;

					// 今後プッシュ通知の受け取る設定の送信はしない
					Directory.CreateDirectory(ExecutedFileBaseDir);
					File.WriteAllText(BlockPushNotificationExecutedFilePath, "BlockPushNotification");
				}
			}
		}

		/// <summary>
		/// Polls each frame until the flag is set, then invokes every queued master-done handler.
		/// </summary>
		private IEnumerator WaitGetMasterDoneRoutine()
		{
			while(!this.isGetMasterDone)
			{
				yield return null;
			}

			this.getMasterDone.Invoke();
		}

		private IEnumerator GetInquiriesRoutine()
		{
			// Only a success callback is given, and it is GetInquiryResponsesSuccess. The
			// coroutine just waits until the job reports done.
			IJob getInquiries =
				new GetInquiryResponsesNumberJob(
					"UNSEEN NOT DELETED",
					"GetInquiryResponses",
					new SakashoSystemCallback.OnSuccess(this.GetInquiryResponsesSuccess),
					null
				);
			JobManager.Run(getInquiries);
			while (!getInquiries.IsDone)
			{
				yield return null;
			}
		}

		private IEnumerator EnterEffectAndWaitBackKey()
		{
			// Registers for back-key handling before the enter effect, so a back press during the
			// effect already opens the quit dialog.
			HistoryManager.PushBackableElem(this);
			yield return StartCoroutine(this.transitionController.EnterEffect(true));
		}

		public void Back()
		{
			// Guards both input systems under one key. Both guards are released only when the quit
			// dialog closes.
			TouchGuardManager.GuardNGUI("Title.Back");
			TouchGuardManager.GuardTouchManager("Title.Back");

			var dialog = AlertDialog.OpenQuitApplicationDialog();
			dialog.OnDialogClosed = () =>
			{
				TouchGuardManager.UnguardTouchManager("Title.Back");
				TouchGuardManager.UnguardNGUI("Title.Back");
			};
		}

		private void GetInquiryResponsesSuccess(string json)
		{
			IDictionary dict = Json.Deserialize(json) as IDictionary;
			// Updates the server time from the response before anything else. The timestamp and
			// the reply count are both parsed from the string forms of the JSON values.
			ServerTime.Timestamp = long.Parse(dict["SAKASHO_CURRENT_DATE_TIME"].ToString());

			Debug.Log("==========INQUIRY==============");
			Debug.Log(json);
			Debug.Log("==========INQUIRY==============");
			uint numReplies = uint.Parse(dict["num_replies"].ToString());
			// With at least one reply, the inquiry webview opens under its own guard, which is
			// released in the webview callback.
			if (numReplies > 0)
			{
				Debug.Log("Open Webview for Inquiries");
				TouchGuardManager.Guard("OtherTopView.InquiryDialog");
				Singleton<WebViewManager>.Instance.OpenInquiryDialog(webView =>
				{
					TouchGuardManager.Unguard("OtherTopView.InquiryDialog");
				});
			}
		}

		private IEnumerator Quit()
		{
			Application.Quit();
			yield return null;
		}

		/// <summary>
		/// Moves from the title to the game. It enables the mask, releases the start guard and
		/// leaves back-key history. It then plays the start sound, opens the mask, flushes dirty
		/// data, waits three seconds only when a sound bank exists, and picks a scene path.
		/// </summary>
		private IEnumerator WaitNextScene(Action Callback = null)
		{
			this.inputMaskCollider.enabled = true;

			if(TouchGuardManager.ContainsNGUIKey(TapToStartGuardKey))
			{
				TouchGuardManager.Unguard(TapToStartGuardKey);
			}

			HistoryManager.RemoveBackableElem(this);

			// An asset process job that has already failed shows the error dialog through an error
			// job and ends here.
			if (this.loginJobComposer.AllAssetProcessJob.IsDone && !this.loginJobComposer.AllAssetProcessJob.IsSuccess)
			{
				Action<Exception> handledExceptionLogger = null;
				handledExceptionLogger = CrittercismAndroid.LogHandledException;

				IJob viewErrorJob = new AsyncErrorTransactionJob(
					this.loginJobComposer.AllAssetProcessJob,
					"AssetBundle Error Dialog",
					HandlerInitializer.TxnCommReturnToTitleOnly,
					handledExceptionLogger
				);
				yield return JobManager.Run(viewErrorJob);
				yield break;
			}
			
			if(seBank != null)
			{
				seBank.PlayEvent("GameStart");

				yield return null;
			}

			yield return StartCoroutine(this.OpenMask());

			yield return null;

			// 最後にマスターデータの登録を行う ここから・・・
			if (HeapManager.IsDirtyDaoExists)
			{
				IWaitObject waitObj = HeapManager.UpdateDirtyDao(false);
				while (!waitObj.IsDone)
				{
					yield return null;
				}
			}

			if(seBank != null)
			{
				yield return new WaitForSeconds(3f);
			}

			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			
			// アセットバンドルのダウンロードが必要だったゲームにのみ有効な処理... ここから
			if (this.loginJobComposer.AssetBundleDownloadJob.IsDone)
			{
				while(!this.loginJobComposer.AllAssetProcessJob.IsDone)
				{
					yield return null;
				}

				// 通信エラーはダイアログ表示してバケツをひっくり返す
				if (!this.loginJobComposer.AllAssetProcessJob.IsSuccess)
				{
					Action<Exception> handledExceptionLogger = null;
					handledExceptionLogger = CrittercismAndroid.LogHandledException;

					IJob viewErrorJob = new AsyncErrorTransactionJob(
						this.loginJobComposer.AllAssetProcessJob,
						"AssetBundle Error Dialog",
						HandlerInitializer.TxnCommReturnToTitleOnly,
						handledExceptionLogger
					);
					yield return JobManager.Run(viewErrorJob);
					yield break;
				}
				// ...ここまで

				// リトライ 施設情報更新は時間食う可能性あり(ここは時間遅くしても出来るだけ進めるべき)
				IJob postLoginJob = PostLoginJobCreator.Create(this.gameObject);
				JobManager.Run(postLoginJob);
				// A post-login failure is only logged and the coroutine stops, leaving the title
				// scene in place.
				while (!postLoginJob.IsDone)
				{
					yield return null;
				}
				if (!postLoginJob.IsSuccess)
				{
					Debug.LogError(postLoginJob.ErrorObj);
					yield break;
				}

				// ゲーム開始 ここまでで、シーン切り替むなし
				Initialize();
				ViewGameScene();
			}
			// ...ここまで
			else
			{
				// ロード画面へ（AssetBundle内にGameシーン有り）
				SceneSwitcher.SwitchScene(
					Scenes.Loading, 
					new LoadingSceneParam(this.loginJobComposer.AllAssetProcessJob, ViewGameScene), 
					"CrossFadeSceneTransition"
				);
			}

			// ゲームに行く前にやること
			if(Callback != null)
			{
				Callback();
			}

			yield return null;
		}

		/// <summary>
		/// Ignored while any NGUI guard is held. A first login shows the terms dialog. Otherwise
		/// the account-linkage flow opens, its success callback starts WaitNextScene, and its
		/// second callback reloads the title scene.
		/// </summary>
		public void OnStartButton()
		{
			if (TouchGuardManager.IsNGUIGuarded)
			{
				return;
			}
			
			TouchGuardManager.Guard(TapToStartGuardKey);

			UserModel userModel = ModelFacade.Get<UserModel>();
			
			userModel.SetupDebugMenu();

			if (userModel.IsFirstLogin)
			{
				TouchGuardManager.Guard("TitleRoot.TermOfUseDialog");

				this.StartCoroutine(this.transitionController.ShowDialogEffect(() =>
				{
					if (TouchGuardManager.ContainsNGUIKey(TapToStartGuardKey))
					{
						TouchGuardManager.Unguard(TapToStartGuardKey);
					}

					TouchGuardManager.Unguard("TitleRoot.TermOfUseDialog");
				}));
				TermOfUseDialog dialog = TermOfUseDialog.MakeTermOfUseDialog(null, this.OnAgree, this.OnWebGLForTermOfUseDialog, this.OnAppPrivacyForTermOfUseDialog);
				dialog.OnDialogOpened += () =>
				{
					if (TouchGuardManager.ContainsNGUIKey(TapToStartGuardKey))
					{
						TouchGuardManager.Unguard(TapToStartGuardKey);
					}
				};
				dialog.Open();
			}
			else
			{
				base.GetComponent<AccountLinkageFlowController>().Open(
					this.GetEnableInputMaskColliderAction(),
					this.GetDisableInputMaskColliderAction(),
					this.GetBeforeOpenDialogAction(),
					(isFacebookLinked, isTwitterLinked) =>
					{
						this.StartCoroutine(this.WaitNextScene());
					},
					() =>
					{
						SceneSwitcher.SwitchScene(Scenes.Title);
					},
					this.GetAfterCloseDialogAction(),
					true
				);
			}
		}

		/// <summary>
		/// Factories for the callbacks given to the account-linkage controllers. These two only
		/// toggle the input mask collider.
		/// </summary>
		private Action<Action> GetEnableInputMaskColliderAction()
		{
			return (Action callback) =>
			{
				this.inputMaskCollider.enabled = true;
			};
		}

		private Action<Action> GetDisableInputMaskColliderAction()
		{
			return (Action callback) =>
			{
				this.inputMaskCollider.enabled = false;
			};
		}

		/// <summary>
		/// Blocks input with the mask and plays the show effect. When the effect ends, it releases
		/// the start guard and runs the callback.
		/// </summary>
		private Action<Action> GetBeforeOpenDialogAction()
		{
			return (Action callback) =>
			{
				this.inputMaskCollider.enabled = true;
				this.StartCoroutine(this.transitionController.ShowDialogEffect(() =>
				{
					if(TouchGuardManager.ContainsNGUIKey(TapToStartGuardKey))
					{
						TouchGuardManager.Unguard(TapToStartGuardKey);
					}
					if(callback != null)
					{
						callback();
					}
				}));
			};
		}

		/// <summary>
		/// Plays the hide effect and only then drops the mask and runs the callback, so input stays
		/// blocked until the effect finishes.
		/// </summary>
		private Action<Action> GetAfterCloseDialogAction()
		{
			return (Action callback) =>
			{
				this.StartCoroutine(this.transitionController.HideDialogEffect(() =>
				{
					this.inputMaskCollider.enabled = false;
					if(callback != null)
					{
						callback();
					}
				}));
			};
		}

		/// <summary>
		/// The opening guard lasts only for the show effect. The close callback takes a separate
		/// key and holds it until the hide effect ends and the mask is dropped. The title-only flag
		/// is passed to the dialog.
		/// </summary>
		public void OpenInfoDialog()
		{
			if(seBank != null)
			{
				seBank.PlayEvent("Select_Normal");
			}
			
			TouchGuardManager.Guard("TitleRoot.InfoDialog");
			
			this.inputMaskCollider.enabled = true;
			this.StartCoroutine(this.transitionController.ShowDialogEffect(() =>
			{
				TouchGuardManager.Unguard("TitleRoot.InfoDialog");
			}));
			
			InfoDialog.OpenInfoDialog(
				null,
				() =>
				{
					TouchGuardManager.Guard("TitleRoot.InfoDialog.Close");
					
					this.StartCoroutine(this.transitionController.HideDialogEffect(() =>
					{
						TouchGuardManager.Unguard("TitleRoot.InfoDialog.Close");
						this.inputMaskCollider.enabled = false;
					}));
				},
				this.IsTitleOnlyMode
			);
		}

		public void OpenDeviceChangeDialog()
		{
			if(seBank != null)
			{
				seBank.PlayEvent("Select_Normal");
			}
			
			TouchGuardManager.Guard("TitleRoot.DeviceChangeDialog");
			
			this.inputMaskCollider.enabled = true;
			this.StartCoroutine(this.transitionController.ShowDialogEffect(() =>
			{
				TouchGuardManager.Unguard("TitleRoot.DeviceChangeDialog");
			}));
			
			// The view opens through an acceptor that is pushed into the history, so the back key
			// goes to it. Its close callback follows the same guard, hide-effect and mask pattern
			// as the info dialog.
			OtherBackKeyAcceptor otherBackKeyAcceptor = new OtherBackKeyAcceptor(deviceChangeViewPrefab, this.uiRootTransform.gameObject, () =>
			{
				TouchGuardManager.Guard("TitleRoot.DeviceChangeDialog.Close");
				
				this.StartCoroutine(this.transitionController.HideDialogEffect(() =>
				{
					TouchGuardManager.Unguard("TitleRoot.DeviceChangeDialog.Close");
					this.inputMaskCollider.enabled = false;
				}));
			});
			
			HistoryManager.PushBackableElem(otherBackKeyAcceptor);
			otherBackKeyAcceptor.OpenView();
		}

		/// <summary>
		/// Sets alpha to zero on the info button and on the feedback button. If the feedback path
		/// is missing, the second path is used instead. The info button path is assumed to exist.
		/// </summary>
		private void HideInfoAndFeedbackButton()
		{
			Transform infoButton = this.transform.FindChild("UI Root/ButtonParent/InfoButton");
			Transform feedbackButton = this.transform.FindChild("UI Root/ButtonParent/FeedbackButton");

			UIWidget infoWidget = infoButton.gameObject.GetComponent<UIWidget>();
			UIWidget feedbackWidget = null;

			if (feedbackButton == null)
			{
				feedbackButton = this.transform.FindChild("UI Root/ButtonParent/FacebookLinkageButton");
				Debug.Log("FeedbackButton Is Empty");
			}

			if(feedbackButton != null)
			{
				Debug.Log("FacebookLinkageButton Is Getted");
				feedbackWidget = feedbackButton.gameObject.GetComponent<UIWidget>();
			}

			infoWidget.alpha = 0.0f;

			if (feedbackWidget != null)
			{
				feedbackWidget.alpha = 0.0f;
			}
		}

		/// <summary>
		/// Every gem product must report the JPY currency code. The first mismatch opens the quit
		/// dialog and returns false. An empty product list passes. Each product is cast to
		/// ShopProductGem.
		/// </summary>
		private bool CheckCurrencyCode()
		{
			List<IShopProduct> gemList = ShopModel.GetProducts(ShopProductType.Gem);
			foreach(IShopProduct product in gemList)
			{
				var gem = (ShopProductGem)product;
				if (gem.CurrencyCode != "JPY")
				{
					ShowInvalidCurrencyDialog();
					return false;
				}
			}
			return true;
		}

		private void ShowInvalidCurrencyDialog()
		{
			// Confirming the dialog quits the application.
			AlertDialog.OpenOk(
				null,
				Text.Get("quit_game"),
				Text.Get("not_japan_google_account_warning_message"),
				() =>
				{
					Application.Quit();
				},
				false,
				null,
				null,
				null,
				true
			);
		}

		/// <summary>
		/// Holds the terms key until the dialog mask is removed. The start key is held until
		/// WaitNextScene has requested the scene switch.
		/// </summary>
		private void OnAgree()
		{
			TouchGuardManager.Guard("TitleRoot.TermOfUseDialog");
			
			TouchGuardManager.Guard(TapToStartGuardKey);
			
			this.StartCoroutine(this.transitionController.RemoveDialogMask(() =>
			{
				TouchGuardManager.Unguard("TitleRoot.TermOfUseDialog");
			}));
			
			this.StartCoroutine(this.WaitNextScene(() =>
			{
				TouchGuardManager.Unguard(TapToStartGuardKey);
			}));
		}

		/// <summary>
		/// Holds the terms key only while the hide effect plays.
		/// </summary>
		private void OnWebGLForTermOfUseDialog()
		{
			TouchGuardManager.Guard("TitleRoot.TermOfUseDialog");
			
			this.StartCoroutine(this.transitionController.HideDialogEffect(() =>
			{
				TouchGuardManager.Unguard("TitleRoot.TermOfUseDialog");
			}));
		}

		private void OnAppPrivacyForTermOfUseDialog()
		{
			// Uses the same pattern as the other terms-dialog link handler: the terms key is held
			// until the hide effect finishes.
			TouchGuardManager.Guard("TitleRoot.TermOfUseDialog");
			
			this.StartCoroutine(this.transitionController.HideDialogEffect(() =>
			{
				TouchGuardManager.Unguard("TitleRoot.TermOfUseDialog");
			}));
		}
	}
}
