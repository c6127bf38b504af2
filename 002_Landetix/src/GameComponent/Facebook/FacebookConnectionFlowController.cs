/*
 * Decides whether an unlinked player sees the Facebook connection prompt before the game starts,
 * and runs that prompt. Open either calls startGameAction at once or shows the connection dialog
 * once the caller's beforeOpenDialogAction hands back control. Events from that dialog's connector
 * then drive the flow. A successful link starts the game as linked, a player ID found for the
 * account switches to the player-load dialog, and failures show alerts. Both dialogs share one
 * loading indicator, and most exits pass through Close, which runs the caller's onCloseAction.
 */
namespace Landetix.GameComponent.Facebook
{
    using TeldaRel.Localize;
    using TeldaRel.Transaction;
    using Landetix.Dao.ImmutableDao;
    using Landetix.Dao.PlayerData;
    using Landetix.GameComponent.AccountLinkage;
    using Landetix.GameComponent.Common;
    using Landetix.GameComponent.Common.UI;
    using Landetix.Model.UserSetting;
    using Landetix.TransactionObject;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class FacebookConnectionFlowController : GameBehaviour, TeldaRel.Scene.IBackKeyAcceptable
    {
        /// <summary>
        /// Open and Close use this key to block touches while the caller's transition callbacks
        /// run.
        /// </summary>
        private const string TouchGuardKey = "FacebookConnectionFlowController.TouchGuardKey";
        private const long SkipDialogDuration = 1814400000L;
        /// <summary>
        /// Set by each Open call. startGameAction gets whether the account ended up linked,
        /// gotoTitleAction runs after another player's data loads, and onCloseAction receives a
        /// continuation that Close depends on.
        /// </summary>
        private Action<bool> startGameAction;
        private Action gotoTitleAction;
        private Action<Action> onCloseAction;
        [SerializeField]
        private GameObject dialogPanel;
        [SerializeField]
        private GameObject facebookConnectionDialogPrefab;
        private GameObject facebookConnectionDialogGo;
        [SerializeField]
        private GameObject facebookPlayerLoadDialogPrefab;
        private GameObject facebookPlayerLoadDialogGo;
        private LoadingIndicator loadingIndicator;
        private bool isLinked;
        private UserSettingDataEntry userSettingDataEntry;

        /// <summary>
        /// Throws if the stored UserFacebookLinkageStatus has no entries. With skipIfChecked false,
        /// the saved skip setting is ignored and every unlinked player sees the dialog.
        /// </summary>
        public void Open(Action<Action> beforeOpenDialogAction, Action<bool> startGameAction, Action gotoTitleAction, Action<Action> onCloseAction, bool skipIfChecked = false)
        {
            this.startGameAction = startGameAction;
            this.gotoTitleAction = gotoTitleAction;
            this.onCloseAction = onCloseAction;
            UserFacebookLinkageStatus linkageStatus = (UserFacebookLinkageStatus)HeapManager.Get(typeof(UserFacebookLinkageStatus).ToString());
            List<UserFacebookLinkageStatusEntry> entries = linkageStatus.Entries<UserFacebookLinkageStatusEntry>();
            if (entries.Count == 0) {
                throw new Exception("facebook linkage status is invalid");
            }
            this.isLinked = entries[0].FacebookLinkage;
            // A linked player goes straight to the game, with no touch guard, history entry or
            // dialog.
            if (this.isLinked) {
                this.startGameAction(this.isLinked);
                return;
            }
            this.userSettingDataEntry = UserSetting.GetOrCreateUserSettingDaoEntry();
            if (skipIfChecked && this.userSettingDataEntry.IsSkipShowingFacebookConnectionDialog(DateUtil.UnixTime(), SkipDialogDuration)) {
                this.startGameAction(this.isLinked);
                return;
            }
            // Touches stay blocked until beforeOpenDialogAction invokes the continuation below. If
            // it never does, no dialog appears and the guard stays on.
            TouchGuardManager.Guard(TouchGuardKey);
            beforeOpenDialogAction(() => {
                // Lets the back key reach Back while a dialog is up; Close removes the entry.
                TeldaRel.Scene.HistoryManager.PushBackableElem(this);
                TouchGuardManager.Unguard(TouchGuardKey);
                this.OpenFacebookConnectionDialog();
            });
        }

        /// <summary>
        /// If a connection dialog exists, it is closed and the game starts unlinked. Otherwise, if
        /// a load dialog exists, it is closed and Close runs with no callback, so nothing starts.
        /// </summary>
        public void Back()
        {
            if (this.facebookConnectionDialogGo != null) {
                this.CloseFacebookConnectionDialog();
                this.Close(() => this.startGameAction(false));
                return;
            }
            if (this.facebookPlayerLoadDialogGo != null) {
                this.CloseFacebookPlayerLoadDialog();
                this.Close(null);
            }
        }

        private void OpenFacebookConnectionDialog()
        {
            this.CreateFacebookConnectionDialog();
            this.facebookConnectionDialogGo.GetComponent<CheckboxDialog>().Open();
        }

        private void CloseFacebookConnectionDialog()
        {
            if (this.facebookConnectionDialogGo != null) {
                this.facebookConnectionDialogGo.GetComponent<CheckboxDialog>().Close();
            }
            if (this.loadingIndicator != null) {
                this.loadingIndicator.Close();
            }
        }

        private void CreateFacebookConnectionDialog()
        {
            // Unity's implicit bool is false for null or destroyed objects, so the instance and
            // its event subscriptions are made only once while it lives.
            if (this.facebookConnectionDialogGo) {
                return;
            }
            this.facebookConnectionDialogGo = NGUITools.AddChild(this.dialogPanel, this.facebookConnectionDialogPrefab);
            FacebookSakashoConnector connector = this.facebookConnectionDialogGo.GetComponent<FacebookSakashoConnector>();
            connector.FacebookAuthenticationFailed += this.OnFacebookAuthenticationFailed;
            connector.FacebookLoginCallbackCancelled += this.OnFacebookLoginCallbackCanceled;
            connector.AlreadyConnected += this.OnAlreadyConnected;
            connector.Linked += this.OnLinked;
            connector.StartRequest += this.OnStartRequest;
            connector.Cancel += () => {
                this.Close(() => this.startGameAction(false));
            };
            connector.EndRequest += this.OnEndRequest;
            CheckboxDialog dialog = this.facebookConnectionDialogGo.GetComponent<CheckboxDialog>();
            dialog.CloseDialogWithToggle += this.OnCloseFacebookConnectionDialogWithToggle;
            dialog.Initialize(this.userSettingDataEntry.IsSkipShowingFacebookConnectionDialog(DateUtil.UnixTime(), SkipDialogDuration));
            // Kept off the back-key history, so back presses go to this controller's Back through
            // the entry pushed in Open.
            dialog.IsStackOnBackKeyHistory = false;
        }

        /// <summary>
        /// A checked box stores the current Unix time as the skip timestamp; an unchecked box
        /// clears it.
        /// </summary>
        private void OnCloseFacebookConnectionDialogWithToggle(bool isSkipOn)
        {
            if (isSkipOn) {
                this.userSettingDataEntry.SkipShowingFacebookConnectionDialogUpdatedAt = new long?(DateUtil.UnixTime());
            }
            else {
                this.userSettingDataEntry.SkipShowingFacebookConnectionDialogUpdatedAt = null;
            }
        }

        private void OnFacebookAuthenticationFailed()
        {
            this.CloseFacebookConnectionDialog();
            // Both alert buttons close without a callback, so startGameAction is not called on
            // this path.
            AlertDialog.OpenCloseDialog(this.dialogPanel.transform, Text.Get("facebook.common_title"), Text.Get("facebook.authentication_failed"), () => this.Close(null), true, () => this.Close(null), null, null, false);
        }

        private void OnFacebookLoginCallbackCanceled()
        {
            this.CloseFacebookConnectionDialog();
            // When no login callback was received, both alert buttons quit the application.
            AlertDialog.OpenCloseDialog(this.dialogPanel.transform, Text.Get("facebook.common_title"), Text.Get("facebook.login_callback_not_called"), () => Application.Quit(), true, () => Application.Quit(), null, null, false);
        }

        /// <summary>
        /// Raised after the link request returned a player ID and that player's UserData was read.
        /// </summary>
        private void OnAlreadyConnected(UserDataEntry userDataEntry)
        {
            global::Debug.Log("OnAlreadyConnected");
            this.CloseFacebookConnectionDialog();
            this.OpenFacebookPlayerLoadDialog(userDataEntry);
        }

        private void OnLinked()
        {
            this.CloseFacebookConnectionDialog();
            AlertDialog.OpenCloseDialog(this.dialogPanel.transform, Text.Get("facebook.common_title"), Text.Get("facebook.linked_message"), () => {
                this.Close(() => this.startGameAction(true));
            }, true, () => {
                this.Close(() => this.startGameAction(true));
            }, null, null, false);
        }

        private void OpenFacebookPlayerLoadDialog(UserDataEntry userDataEntry)
        {
            this.CreateFacebookPlayerLoadDialog(userDataEntry);
            this.facebookPlayerLoadDialogGo.GetComponent<CheckboxDialog>().Open();
        }

        private void CloseFacebookPlayerLoadDialog()
        {
            if (this.facebookPlayerLoadDialogGo != null) {
                this.facebookPlayerLoadDialogGo.GetComponent<CheckboxDialog>().Close();
            }
        }

        private void CreateFacebookPlayerLoadDialog(UserDataEntry userDataEntry)
        {
            if (this.facebookPlayerLoadDialogGo) {
                return;
            }
            this.facebookPlayerLoadDialogGo = NGUITools.AddChild(this.dialogPanel, this.facebookPlayerLoadDialogPrefab);
            FacebookPlayerLoader loader = this.facebookPlayerLoadDialogGo.GetComponent<FacebookPlayerLoader>();
            loader.LoadCanceled += this.OnLoadCanceled;
            loader.LoadCompleted += this.OnLoadCompleted;
            loader.FacebookNotLoggedIn += this.OnFacebookNotLoggedIn;
            loader.StartRequest += this.OnStartRequest;
            loader.EndRequest += this.OnEndRequest;
            loader.SetPlayerInfo(userDataEntry);
            this.facebookPlayerLoadDialogGo.GetComponent<CheckboxDialog>().IsStackOnBackKeyHistory = false;
        }

        private void OnLoadCanceled()
        {
            // Logs out of Facebook and closes with no callback, so neither the game nor the title
            // follows.
            FacebookSDKFacade.Logout();
            this.Close(null);
        }

        private void OnLoadCompleted()
        {
            // Leaves through gotoTitleAction rather than Close, so onCloseAction does not run and
            // the back-key entry from Open is not removed here.
            this.CloseFacebookPlayerLoadDialog();
            this.gotoTitleAction();
        }

        private void OnFacebookNotLoggedIn()
        {
            this.CloseFacebookPlayerLoadDialog();
            AlertDialog.OpenCloseDialog(this.dialogPanel.transform, Text.Get("facebook.common_title"), Text.Get("facebook.not_logged_in"), () => this.Close(null), true, () => this.Close(null), null, null, false);
        }

        /// <summary>
        /// Requests from both dialogs land here. The first request opens the indicator, and later
        /// ones reuse the stored indicator through InterruptClose. This happens when the connector
        /// ends its login request and starts the link request back to back.
        /// </summary>
        private void OnStartRequest()
        {
            if (this.loadingIndicator != null) {
                this.loadingIndicator.InterruptClose();
            }
            else {
                this.loadingIndicator = LoadingIndicator.OpenBottomLeftCommunicatingDialog(null, false, null);
            }
        }

        private void OnEndRequest()
        {
            this.loadingIndicator.Close();
        }

        /// <summary>
        /// Hands onCloseAction a continuation that lifts the guard and then runs callback. If
        /// onCloseAction never invokes it, touches stay blocked and callback is lost.
        /// </summary>
        private void Close(Action callback = null)
        {
            TouchGuardManager.Guard(TouchGuardKey);
            TeldaRel.Scene.HistoryManager.RemoveBackableElem(this);
            this.onCloseAction(() => {
                TouchGuardManager.Unguard(TouchGuardKey);
                if (callback != null) {
                    callback();
                }
            });
        }
    }
}
