/*
 * Runs the account linkage step at game start. Open stores the callbacks, then the CheckLinkage
 * coroutine fetches the Facebook and Twitter linkage status in parallel. From there it either
 * starts the game at once or opens the linkage dialog. The dialog's connectors and the two player
 * load dialogs report back through events wired in the Create methods. Most outcomes end in Close,
 * which guards touch, leaves the back-key history and hands a continuation to onCloseAction, after
 * which the flow starts the game with the two linkage flags; a finished player load goes to the
 * title instead, and a lost Facebook login callback quits. One loading indicator is shared by
 * every request through OnStartRequest and OnEndRequest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Localize;
using TeldaRel.Scene;
using TeldaRel.Transaction;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Facebook;
using Landetix.Model.UserSetting;
using Landetix.TransactionObject;
using UnityEngine;

namespace Landetix.GameComponent.AccountLinkage
{
	/// <summary>
	/// As an IBackKeyAcceptable, it gets back-key presses through Back once CheckLinkage has pushed
	/// it onto HistoryManager.
	/// </summary>
	public class AccountLinkageFlowController : GameBehaviour, IBackKeyAcceptable
	{
		/// <summary>
		/// CheckLinkage and Close each Guard under this key, and each guard is released under the
		/// same key.
		/// </summary>
		private const string TouchGuardKey = "AccountLinkageFlowController.TouchGuardKey";
		/// <summary>
		/// Receives (Facebook linked, Twitter linked). It is called either directly in CheckLinkage
		/// or from a Close callback.
		/// </summary>
		private Action<bool, bool> startGameAction;
		private Action gotoTitleAction;
		/// <summary>
		/// The caller is handed a continuation and must invoke it, or the touch guard set in Close
		/// stays on and its callback never runs.
		/// </summary>
		private Action<Action> onCloseAction;
		
		[SerializeField]
		GameObject dialogPanel;
		[SerializeField]
		GameObject accountLinkageDialogPrefab;
		/// <summary>
		/// These instance fields are non-null once the Create methods have built the dialog from
		/// its prefab, and the Create methods return early while they are set.
		/// </summary>
		GameObject accountLinkageDialogGo;
		
		[SerializeField]
		GameObject facebookPlayerLoadDialogPrefab;
		GameObject facebookPlayerLoadDialogGo;
		
		[SerializeField]
		GameObject twitterPlayerLoadDialogPrefab;
		GameObject twitterPlayerLoadDialogGo;

		[SerializeField]
		GameObject accountLinkedDialogForTwitterPrefab;
		GameObject accountLinkedDialogForTwitterGo;

		LoadingIndicator loadingIndicator = null;
		
		/// <summary>
		/// Set from the server status in CheckLinkage and raised to true by the OnLinked handlers
		/// just before startGameAction reads them.
		/// </summary>
		bool isFacebookLinked = false;
		bool isTwitterLinked = false;

		/// <summary>
		/// Loaded only once the flow has got past the linkage checks; CreateAccountLinkageDialog
		/// and the toggle handler read it and expect it to be non-null.
		/// </summary>
		UserSettingDataEntry userSettingDataEntry = null;
		
		/// <summary>
		/// With skipIfChecked true, the game starts without a dialog if either account is already
		/// linked or the stored skip setting is active. With it false, the dialog always opens
		/// after a successful status fetch.
		/// </summary>
		public void Open(
			Action<Action> beforeGetLinkageAction,
			Action<Action> afterGetLinkageAction,
			Action<Action> beforeOpenDialogAction,
			Action<bool, bool> startGameAction, Action gotoTitleAction, Action<Action> onCloseAction,
			bool skipIfChecked = false)
		{
			this.startGameAction = startGameAction;
			this.gotoTitleAction = gotoTitleAction;
			this.onCloseAction = onCloseAction;

			// Runs synchronously with a null continuation before the coroutine starts, so the hook
			// cannot delay the status fetch.
			beforeGetLinkageAction(null);
			StartCoroutine(CheckLinkage(
				afterGetLinkageAction,
				beforeOpenDialogAction,
				skipIfChecked));
		}

		/// <summary>
		/// Only the first open dialog, checked in this order, is handled. Backing out of the
		/// linkage dialog starts the game with the current flags, while backing out of a player
		/// load dialog only ends the flow.
		/// </summary>
		public void Back()
		{
			if (accountLinkageDialogGo != null)
			{
				CloseAccountLinkageDialog();
				Close(() => {
					startGameAction(isFacebookLinked, isTwitterLinked);
				});
				return;
			}
			
			if (facebookPlayerLoadDialogGo != null)
			{
				ClosePlayerLoadDialog_Facebook();
				Close();
				return;
			}
			if (twitterPlayerLoadDialogGo != null)
			{
				ClosePlayerLoadDialog_Twitter();
				Close();
				return;
			}
		}
		
		IEnumerator CheckLinkage(Action<Action> afterGetLinkageAction, Action<Action> beforeOpenDialogAction, bool skipIfChecked = false) {
			// Both status transactions run in the same parallel job, and the yield below resumes
			// only when the job's coroutine ends.
			var parallelJob = new ParallelJob("AccountLinkageFlowController");
			
			Coroutine jobCoroutine = null;

			// フェイスブック連携状況をサーバから取得
			parallelJob.AddJob(new TransactionJob(new SakashoGetFacebookLinkageStatus(null), "GetFacebookLinkageStatus"));
			// ツイッター連携状況をサーバから取得
			parallelJob.AddJob(new TransactionJob(new SakashoGetTwitterLinkageStatus(null), "GetTwitterLinkageStatus"));

			jobCoroutine = JobManager.Run(parallelJob);
			
			UserFacebookLinkageStatusEntry userFacebookLinkageStatusEntry = null;
			UserTwitterLinkageStatusEntry userTwitterLinkageStatusEntry = null;
			
			OnStartRequest();
			yield return jobCoroutine;
			
			// Results are read from HeapManager under the type's full name, and only the first
			// entry of each list is used.
			var userFacebookLinkageStatus = (UserFacebookLinkageStatus)HeapManager.Get(typeof(UserFacebookLinkageStatus).ToString());
			if (userFacebookLinkageStatus != null)
			{
				var entries = userFacebookLinkageStatus.Entries<UserFacebookLinkageStatusEntry>();
				if (entries.Count > 0)
					userFacebookLinkageStatusEntry = entries[0];
			}
			
			var userTwitterLinkageStatus = (UserTwitterLinkageStatus)HeapManager.Get(typeof(UserTwitterLinkageStatus).ToString());
			if (userTwitterLinkageStatus != null)
			{
				var entries = userTwitterLinkageStatus.Entries<UserTwitterLinkageStatusEntry>();
				if (entries.Count > 0)
					userTwitterLinkageStatusEntry = entries[0];
			}
			
			// If either status is missing, the flow switches to the Title scene and stops, so
			// afterGetLinkageAction and startGameAction are never called.
			if (userFacebookLinkageStatusEntry == null || userTwitterLinkageStatusEntry == null)
			{
				SceneSwitcher.SwitchScene(Scenes.Title, null, string.Empty);
				yield break;
			}
			
			this.isFacebookLinked = userFacebookLinkageStatusEntry.FacebookLinkage;
			this.isTwitterLinked = userTwitterLinkageStatusEntry.TwitterLinkage;

			OnEndRequest();
			afterGetLinkageAction(null);
			
			// For example, with skipIfChecked true, Facebook linked and Twitter not,
			// startGameAction(true, false) runs and no dialog opens.
			if (skipIfChecked)
				if (isFacebookLinked || isTwitterLinked)
				{
					startGameAction(isFacebookLinked, isTwitterLinked);
					yield break;
				}

			// GetOrCreate guarantees a settings entry, so the skip check below and the dialog
			// setup can read it.
			userSettingDataEntry = UserSetting.GetOrCreateUserSettingDaoEntry();
			
			// The skip setting is checked against the current Unix time and a fixed window value;
			// the same call feeds the dialog's toggle state.
			if (skipIfChecked)
				if (userSettingDataEntry.IsSkipShowingFacebookConnectionDialog(
					DateUtil.UnixTime(), 1814400000L))
				{
					startGameAction(isFacebookLinked, isTwitterLinked);
					yield break;
				}

			// Input stays blocked while the caller's pre-dialog work runs. The continuation pushes
			// this controller onto the back history before unguarding, so a back press is handled
			// as soon as input returns.
			TouchGuardManager.Guard(TouchGuardKey);
			
			beforeOpenDialogAction(() => {
				HistoryManager.PushBackableElem(this);
				
				TouchGuardManager.Unguard(TouchGuardKey);

				OpenAccountLinkageDialog();
			});
		}

		void OpenAccountLinkageDialog() {
			CreateAccountLinkageDialog();
			accountLinkageDialogGo.GetComponent<AccountLinkageDialog>().Open();
		}

		/// <summary>
		/// Also closes the loading indicator, so none is left showing when a result dialog replaces
		/// the linkage dialog.
		/// </summary>
		void CloseAccountLinkageDialog() {
			if (accountLinkageDialogGo != null)
				accountLinkageDialogGo.GetComponent<AccountLinkageDialog>().Close();
			
			if (loadingIndicator != null)
				loadingIndicator.Close();
		}
		
		/// <summary>
		/// Connector events are subscribed only for services that are not yet linked. Both
		/// connectors share this controller's request indicator handlers.
		/// </summary>
		void CreateAccountLinkageDialog() {
			if (accountLinkageDialogGo) return;
			
			accountLinkageDialogGo = NGUITools.AddChild(dialogPanel, accountLinkageDialogPrefab);
			
			FacebookSakashoConnector facebook = accountLinkageDialogGo.GetComponent<FacebookSakashoConnector>();
			if (!isFacebookLinked) {
				facebook.FacebookAuthenticationFailed += OnAuthenticationFailed_Facebook;
				facebook.FacebookLoginCallbackCancelled += OnLoginCallbackCanceled_Facebook;
				facebook.AlreadyConnected += OnAlreadyConnected_Facebook;
				facebook.Linked += OnLinked_Facebook;
				facebook.StartRequest += OnStartRequest;
				facebook.EndRequest += OnEndRequest;
			}
			
			TwitterSakashoConnector twitter = accountLinkageDialogGo.GetComponent<TwitterSakashoConnector>();
			if (!isTwitterLinked) {
				twitter.AlreadyConnected += OnAlreadyConnected_Twitter;
				twitter.Linked += OnLinked_Twitter;
				twitter.StartRequest += OnStartRequest;
				twitter.GetPlayerDataFailed += OnTwitterLinkageFailed;
				twitter.EndRequest += OnEndRequest;
			}
			
			AccountLinkageDialog accountLinkageDialog = accountLinkageDialogGo.GetComponent<AccountLinkageDialog>();
			// The third argument gives the dialog the current state of the skip setting for its
			// toggle.
			accountLinkageDialog.Initialize(
				isFacebookLinked,
				isTwitterLinked,
				userSettingDataEntry.IsSkipShowingFacebookConnectionDialog(
					DateUtil.UnixTime(), 1814400000L));
			// Keeps the dialog itself off the back-key history; this controller, pushed in
			// CheckLinkage, receives those presses instead.
			accountLinkageDialog.IsStackOnBackKeyHistory = false;
			
			// The skip toggle is wired only when neither service is linked.
			if (!isFacebookLinked && !isTwitterLinked) {
				accountLinkageDialog.CloseDialogWithToggle += OnCloseAccountLinkageDialogWithToggle;
			}
			
			// Cancelling ends the flow and then starts the game with the flags as they are.
			accountLinkageDialog.OnCancelLinkageAction += () => {
				Close(() => {
					startGameAction(isFacebookLinked, isTwitterLinked);
				});
			};
		}
		
		/// <summary>
		/// Turning the toggle on stores the current Unix time as the skip timestamp, and turning it
		/// off clears it to null.
		/// </summary>
		void OnCloseAccountLinkageDialogWithToggle(bool isSkipOn) {
			if (isSkipOn)
				userSettingDataEntry.SkipShowingFacebookConnectionDialogUpdatedAt = DateUtil.UnixTime();
			else
				userSettingDataEntry.SkipShowingFacebookConnectionDialogUpdatedAt = null;
		}

		/// <summary>
		/// While an indicator exists it is reused through InterruptClose instead of opening a
		/// second one, so overlapping requests share one indicator.
		/// </summary>
		void OnStartRequest()
		{
			if (this.loadingIndicator != null)
			{
				loadingIndicator.InterruptClose();
			}
			else
			{
				this.loadingIndicator = LoadingIndicator.OpenBottomLeftCommunicatingDialog(
					null, false, null);
			}
		}

		void OnEndRequest()
		{
			this.loadingIndicator.Close();
		}
		
		/// <summary>
		/// The callback runs only after onCloseAction invokes the continuation, and that happens
		/// after the touch guard is released.
		/// </summary>
		void Close(Action callback = null) {
			TouchGuardManager.Guard(TouchGuardKey);

			HistoryManager.RemoveBackableElem(this);
			
			onCloseAction(() => {
				TouchGuardManager.Unguard(TouchGuardKey);
				if (callback != null)
					callback();
			});
		}
		
		/// <summary>
		/// Both of the alert's actions end the flow without starting the game.
		/// </summary>
		void OnAuthenticationFailed_Facebook() {
			CloseAccountLinkageDialog();
			AlertDialog.OpenCloseDialog(dialogPanel.transform,
				Text.Get("facebook.common_title"),
				Text.Get("facebook.authentication_failed"), () => {
					Close();
				}, true, () => {
					Close();
				});
		}
		
		/// <summary>
		/// Both of the alert's actions quit the application.
		/// </summary>
		void OnLoginCallbackCanceled_Facebook() {
			CloseAccountLinkageDialog();
			AlertDialog.OpenCloseDialog(dialogPanel.transform,
				Text.Get("facebook.common_title"),
				Text.Get("facebook.login_callback_not_called"), () => {
					Application.Quit();
				}, true, () => {
					Application.Quit();
				});
		}
		
		/// <summary>
		/// The account already belongs to a player, so the linkage dialog is swapped for a load
		/// dialog showing that player's data.
		/// </summary>
		void OnAlreadyConnected_Facebook(UserDataEntry userDataEntry) {
			Debug.Log("OnAlreadyConnected_Facebook");
			
			CloseAccountLinkageDialog();
			OpenPlayerLoadDialog_Facebook(userDataEntry);
		}
		
		/// <summary>
		/// Both of the alert's actions close the flow, set isFacebookLinked to true, then start the
		/// game, so startGameAction sees the new link.
		/// </summary>
		void OnLinked_Facebook() {
			CloseAccountLinkageDialog();
			
			AlertDialog.OpenCloseDialog(dialogPanel.transform,
				Text.Get("facebook.common_title"),
				Text.Get("facebook.linked_message"), () => {
					Close(() => {
						this.isFacebookLinked = true;
						startGameAction(isFacebookLinked, isTwitterLinked);
					});
				}, true, () => {
					Close(() => {
						this.isFacebookLinked = true;
						startGameAction(isFacebookLinked, isTwitterLinked);
					});
				});
		}
		
		void OpenPlayerLoadDialog_Facebook(UserDataEntry userDataEntry) {
			CreatePlayerLoadDialog_Facebook(userDataEntry);
			facebookPlayerLoadDialogGo.GetComponent<CheckboxDialog>().Open();
		}
		
		void ClosePlayerLoadDialog_Facebook() {
			if (facebookPlayerLoadDialogGo != null)
				facebookPlayerLoadDialogGo.GetComponent<CheckboxDialog>().Close();
		}
		
		/// <summary>
		/// Wires the loader's outcome and indicator events, fills in the player info, and keeps the
		/// dialog off the back-key history as with the linkage dialog.
		/// </summary>
		void CreatePlayerLoadDialog_Facebook(UserDataEntry userDataEntry) {
			if (facebookPlayerLoadDialogGo) return;
			
			facebookPlayerLoadDialogGo = NGUITools.AddChild(dialogPanel, facebookPlayerLoadDialogPrefab);
			
			FacebookPlayerLoader loader = facebookPlayerLoadDialogGo.GetComponent<FacebookPlayerLoader>();
			loader.LoadCanceled += OnLoadCanceled_Facebook;
			loader.LoadCompleted += OnLoadCompleted_Facebook;
			loader.FacebookNotLoggedIn += OnNotLoggedIn_Facebook;
			loader.StartRequest += OnStartRequest;
			loader.EndRequest += OnEndRequest;
			
			loader.SetPlayerInfo(userDataEntry);
			
			facebookPlayerLoadDialogGo.GetComponent<CheckboxDialog>().IsStackOnBackKeyHistory = false;
		}
		
		/// <summary>
		/// Logs out of Facebook before ending the flow.
		/// </summary>
		void OnLoadCanceled_Facebook() {
			FacebookSDKFacade.Logout();
			
			Close();
		}
		
		/// <summary>
		/// A completed load goes to the title through gotoTitleAction without calling Close.
		/// </summary>
		void OnLoadCompleted_Facebook() {
			ClosePlayerLoadDialog_Facebook();
			gotoTitleAction();
		}
		
		void OnNotLoggedIn_Facebook() {
			ClosePlayerLoadDialog_Facebook();
			AlertDialog.OpenCloseDialog(dialogPanel.transform,
				Text.Get("facebook.common_title"),
				Text.Get("facebook.not_logged_in"), () => {
					Close();
				}, true, () => {
					Close();
				});
		}

		
		#region Twitter
		void OnAlreadyConnected_Twitter(UserDataEntry userDataEntry) {
			CloseAccountLinkageDialog();
			OpenPlayerLoadDialog_Twitter(userDataEntry);
		}
		
		/// <summary>
		/// The confirmation dialog is instantiated directly from its prefab rather than added under
		/// dialogPanel.
		/// </summary>
		void OnLinked_Twitter() {
			CloseAccountLinkageDialog();

			GameObject instance = UnityEngine.Object.Instantiate(accountLinkedDialogForTwitterPrefab) as GameObject;
			UICloseDialog dialog = instance.GetComponent<UICloseDialog>();
			if (dialog != null)
			{
				// Both the open animation and closing finish the flow; whichever fires first runs
				// Close and startGameAction.
				bool finished = false;
				Action finish = () => {
					if (finished) return;
					finished = true;
					Close(() => {
						this.isTwitterLinked = true;
						startGameAction(isFacebookLinked, isTwitterLinked);
					});
				};
				dialog.OnDialogOpenAnimationFinishAction += finish;
				dialog.OnDialogCloseAction += finish;
			}

		}
		
		/// <summary>
		/// Both of the alert's actions end the flow without starting the game.
		/// </summary>
		void OnTwitterLinkageFailed() {
			CloseAccountLinkageDialog();
			AlertDialog.OpenCloseDialog(dialogPanel.transform,
				Text.Get("twitter.common_title"),
				Text.Get("twitter.linkage_failed"), () => {
					Close();
				}, true, () => {
					Close();
				});
		}
		
		void OpenPlayerLoadDialog_Twitter(UserDataEntry userDataEntry) {
			CreatePlayerLoadDialog_Twitter(userDataEntry);
			twitterPlayerLoadDialogGo.GetComponent<CheckboxDialog>().Open();
		}
		
		/// <summary>
		/// Unlike the Facebook version, this clears the field, so a later
		/// CreatePlayerLoadDialog_Twitter builds a fresh dialog.
		/// </summary>
		void ClosePlayerLoadDialog_Twitter() {
			if (twitterPlayerLoadDialogGo != null) {
				twitterPlayerLoadDialogGo.GetComponent<CheckboxDialog>().Close();
				twitterPlayerLoadDialogGo = null;
			}
		}
		
		void CreatePlayerLoadDialog_Twitter(UserDataEntry userDataEntry) {
			if (twitterPlayerLoadDialogGo) return;

			twitterPlayerLoadDialogGo = NGUITools.AddChild(dialogPanel, twitterPlayerLoadDialogPrefab);
			
			TwitterPlayerLoader loader = twitterPlayerLoadDialogGo.GetComponent<TwitterPlayerLoader>();
			loader.LoadCanceled += OnLoadCanceled_Twitter;
			loader.LoadCompleted += OnLoadCompleted_Twitter;
			loader.StartRequest += OnStartRequest;
			loader.EndRequest += OnEndRequest;
			
			loader.SetPlayerInfo(userDataEntry);
			
			twitterPlayerLoadDialogGo.GetComponent<CheckboxDialog>().IsStackOnBackKeyHistory = false;
		}
		
		/// <summary>
		/// Cancelling only ends the flow, with no logout step.
		/// </summary>
		void OnLoadCanceled_Twitter() {
			Close();
		}
		
		/// <summary>
		/// As with Facebook, a completed load goes to the title without calling Close.
		/// </summary>
		void OnLoadCompleted_Twitter() {
			ClosePlayerLoadDialog_Twitter();
			gotoTitleAction();
		}
		#endregion
	}
}
