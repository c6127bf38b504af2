/*
 * Connects the game's dialogs and scene changes to the framework's static hooks. Setup assigns
 * these handlers to hooks on ServerTime, TransactionManager, TransactionError and
 * SceneSwitchManager, and enables BackKeyHandler. The three preset TransactionCommunication
 * instances bundle some of the same handlers for individual transactions. Most error paths lead
 * into ErrorWithUserIDReturnToTitle, which picks a heading, a message and a dialog type, then
 * switches to the title scene with a TitleSceneParam. A touch guard under retryGuardKey is lifted
 * before error dialogs open. It is set again when a retry dialog button is pressed and lifted when
 * the transaction queue finishes.
 */
using Landetix.Dao.MasterData;
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Transaction;
using TeldaRel.Scene;
using TeldaRel.Localize;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model;

namespace Landetix.GameComponent.Login
{
    /// <summary>
    /// DaoSystem等のハンドラに割り当てる処理の初期化をします
    /// </summary>
    public static class HandlerInitializer
    {
        /// <summary>
        /// Shared guard key: PopRetryDialog sets it on either button, and it is lifted by
        /// PopRetryDialog, ErrorWithUserIDReturnToTitle and ProcessTransactionQueueFinished, so
        /// input stays blocked between a choice and the next dialog or the end of the queue.
        /// </summary>
        static private readonly string retryGuardKey = "ErrorDialog.RetryDialog";
        /// <summary>
        /// Prefix that marks a CLIENT_APP_VERSION_MISMATCH message as not being the default update
        /// case; for example "ZZZUnder maintenance" is shown as "Under maintenance" with a plain OK
        /// dialog instead of the store dialog.
        /// </summary>
        static private readonly string maintenanceTopKeyword = "ZZZ";

        /// <summary>
        /// エラー発生時にタイトルに戻る通信コールバックを作成します
        /// 通信成功、通信中止時は何もしません
        /// </summary>
        public static readonly TransactionCommunication TxnCommReturnToTitleOnly = new TransactionCommunication(
                            null,
                            null,
                            (TransactionError errorObj) => ErrorReturnToTitle(errorObj),
                            null,
                            null,
                            null
              );

        /// <summary>
        /// エラー発生時にタイトルに戻る通信コールバックを作成します
        /// 通信成功、通信中止時は何もしません
        /// </summary>
        public static readonly TransactionCommunication TxnCommReturnToTitleOnlyWithUserID = new TransactionCommunication(
            null,
            null,
            errorObj => ErrorWithUserIDReturnToTitle(errorObj, null, true),
            null,
            null,
            null)
            ;

        /// <summary>
        /// リトライコールバックを作成します
        /// エラー発生時は再度通信を試行するかタイトルに戻るかを選択します
        /// </summary>
        public static readonly TransactionCommunication TxnCommNormal = new TransactionCommunication(
                            BeginCommunication,
                            EndCommunication,
                            ((TransactionError errorObj) => ErrorReturnToTitle(errorObj)),
                            PopRetryDialogForTxnComm,
                            PopSwallowDialogForTxnComm,
                            null
              );

        /// <summary>
        ///  DaoSystem等でユーザーにメッセージを表示する必要が有る処理に、表示のための処理を割り当てます
        ///  タイミング毎に呼び出されて処理が実行される事前定義された変数に、ゲームで必要な処理を割り当てます
        /// </summary>
        public static void Setup()
        {
            // Every hook is a static delegate, so Setup must run before the framework raises any
            // of them; calling it again only reassigns the same handlers.
            ServerTime.OnResumeTimeout = ResumeTimeoutHandler;
            TransactionManager.PopSwallowDialog = PopSwallowDialog;
            TransactionManager.PopRetryDialog = PopRetryDialog;
            TransactionManager.TransactionFail = ErrorReturnToTitle;
            TransactionManager.ProcessTransactionQueueFinished = ProcessTransactionQueueFinished;
            // Both communication hooks point to empty methods, so the start and end of a request
            // trigger nothing visible.
            TransactionManager.BeginCommunication = BeginCommunication;
            TransactionManager.EndCommunication = EndCommunication;
            TransactionError.ConvertErrorMessage = ConvertErrorMessage;
            SceneSwitchManager.OnSceneSwitchComplete = SceneSwitchCompleteHandler;
            BackKeyHandler.IsEnabled = true;
        }

        /// <summary>
        /// ServerTime calls this when the server time check times out after a resume; the alert is
        /// opened one frame later through a named job.
        /// </summary>
        private static void ResumeTimeoutHandler()
        {
            //重複してコールされてもよい処理なのでジョブ管理
            JobManager.Run(new Job(DelayedAlertDialog(1), "DelayedAlertDialog"));
        }
        /// <summary>
        /// The post-decrement loop waits exactly frameToDelay frames: with 1, the check 1 &gt; 0
        /// yields once, then 0 &gt; 0 ends; zero or a negative value opens the dialog at once.
        /// </summary>
        static private IEnumerator DelayedAlertDialog(int frameToDelay)
        {
            while (frameToDelay-- > 0)
                yield return null;

            // Confirming switches to the title scene with no TitleSceneParam, unlike the error
            // paths below.
            var dialog = AlertDialog.OpenOk(null, Text.Get("resume_timeout_title"), Text.Get("resume_timeout_message"), () =>
            {
                SceneSwitcher.SwitchScene(Scenes.Title);
            });

            dialog.GrayMask = true;
            yield return null;
        }

        /// <summary>
        /// Shows a dismiss-only error with the server message and code; pressing OK runs OnConfirm
        /// so the framework can go on after the error is swallowed.
        /// </summary>
        static private void PopSwallowDialog(TransactionError transactionError, Action OnConfirm = null)
        {
            var message = Text.Get("error.swallow", transactionError.ErrorMessage, transactionError.ErrorCode);
            var dialog = AlertDialog.OpenOk(null, null, message, () =>
            {
                OnConfirm();
            });
            dialog.GrayMask = true;
        }

        /// <summary>
        /// TransactionCommunication version of the swallow dialog: OK reports true through
        /// changeUserConf, and no gray mask is set.
        /// </summary>
        public static void PopSwallowDialogForTxnComm(TransactionError transactionError, Action<bool> changeUserConf)
        {
            var message = Text.Get("error.swallow", transactionError.ErrorMessage, transactionError.ErrorCode);
            AlertDialog.OpenOk(null, null, message, () => { changeUserConf(true); });
        }

        static private void PopRetryDialog(TransactionError transactionError, Action OnRetry = null, Action OnGoToTitle = null)
        {
            // Lifts any guard left from an earlier retry choice so the dialog buttons can be
            // pressed.
            TouchGuardManager.UnguardAllIfNecessary(retryGuardKey);

            string defaultMessage;
            string errorMessage;
            // HTTP_BODY_NOT_FOUND is shown as a network error with a fixed localized reason
            // instead of the server's message; every other error shows the server message.
            if (transactionError.ErrorId == SakashoErrorId.HTTP_BODY_NOT_FOUND)
            {
                defaultMessage = Text.Get("error.network_error_message");
                errorMessage = Text.Get("error.retry",
                                        Text.Get("retry.network_error"),
                                        transactionError.ErrorCode.ToString());
            }
            else
            {
                defaultMessage = Text.Get("error.default_error_message");
                errorMessage = Text.Get("error.retry",
                                        transactionError.ErrorMessage,
                                        transactionError.ErrorCode.ToString());
            }

            var dialog = AlertDialog.OpenYesNo(null, defaultMessage, errorMessage, () =>
            {
                // Guarding before the callback blocks touches while the retried request runs; the
                // guard lasts until the queue finishes or another error dialog appears.
                TouchGuardManager.Guard(retryGuardKey);
                if (OnRetry != null)
                {
                    OnRetry();
                }
            },
            () =>
            {
                TouchGuardManager.Guard(retryGuardKey);
                if (OnGoToTitle != null)
                {
                    OnGoToTitle();
                }
            });

            dialog.GrayMask = true;
        }

        /// <summary>
        /// Yes reports retry as true and return-to-title as false; No does not report through
        /// changeUserGoToTitle but runs ErrorReturnToTitle itself.
        /// </summary>
        static public void PopRetryDialogForTxnComm(TransactionError transactionError, Action<bool> changeUserRetry, Action<bool> changeUserGoToTitle)
        {
            var defaultMessage = Text.Get("error.default_error_message");

            var errorMessage = Text.Get("error.retry",
                                        transactionError.ErrorMessage,
                                        transactionError.ErrorCode.ToString());

            AlertDialog.OpenYesNo(null, defaultMessage, errorMessage, () =>
            {
                changeUserRetry(true);
                changeUserGoToTitle(false);
            },
            () => { ErrorReturnToTitle(transactionError); });
        }

        /// <summary>
        /// OK first runs OnConfirm, then switches to the title scene, passing titleSceneParam so
        /// the title screen knows the return type, error id and code.
        /// </summary>
        static private void ErrorWithUserIDReturnToTitle(TransactionError errorObj, Action OnConfirm = null, bool isViewUserID = false)
        {
            TouchGuardManager.UnguardAllIfNecessary(retryGuardKey);

            // Errors marked IsInformation get an information heading instead of the error heading.
            string defaultMessage = errorObj.IsInformation ?
                                    Text.Get("title.information_message") :
                                    Text.Get("error.default_error_message");

            bool isDefaultCommand = true;
            string errorMessage = errorObj.ErrorMessage;
            // A version mismatch never shows the player ID, even when isViewUserID was requested.
            if (errorObj.ErrorId == SakashoErrorId.CLIENT_APP_VERSION_MISMATCH)
            {
                isViewUserID = false;
                if (!string.IsNullOrEmpty(errorMessage) && errorMessage.StartsWith(maintenanceTopKeyword))
                {
                    isDefaultCommand = false;
                    errorMessage = errorMessage.Substring(maintenanceTopKeyword.Length);
                }
            }

            // The third argument fills TitleSceneParam.IsOpeningStore with isDefaultCommand, so it
            // is false only for prefixed version-mismatch messages.
            var titleSceneParam = new TitleSceneParam(errorObj.ReturnToTitleType, errorObj.ErrorId, isDefaultCommand, errorObj.ErrorCode);
            string message;
            bool isOpeningStore = false;

            // The message is chosen in priority order: the player-ID form, then master version
            // change, then asset version change, then store update, then the generic text. "D9"
            // pads the ID, so 12345 becomes "000012345".
            if (isViewUserID && SakashoLoginSetting.PlayerId > 0)
            {
                string messageID = titleSceneParam.ReturnToTitleType == ReturnToTitleType.APPLICATION_QUIT ?
                    "error.application_quit.with_user_id" : "error.return_to_title.with_user_id";
                // Hidden-info errors show the message and player ID but leave out the error code.
                if (errorObj.TransactionErrorType == TransactionErrorType.IN_RESPONSE_HIDDEN_INFO)
                {
                    messageID = "hiddencommand.with_user_id";
                    message = Text.Get(messageID, errorMessage, SakashoLoginSetting.PlayerId.ToString("D9"));
                }
                else
                {
                    message = Text.Get(messageID, errorMessage, errorObj.ErrorCode.ToString(), SakashoLoginSetting.PlayerId.ToString("D9"));
                }
            }
            else if (errorObj.TransactionErrorType == TransactionErrorType.MASTER_VERSION_CHANGED)
            {
                message = Text.Get("master_version_changed", errorMessage);
            }
            else if (errorObj.TransactionErrorType == TransactionErrorType.ASSET_VERSION_CHANGED)
            {
                message = Text.Get("asset_version_changed", errorMessage);
            }
            else if (errorObj.ErrorId == SakashoErrorId.CLIENT_APP_VERSION_MISMATCH && isDefaultCommand)
            {
                message = Text.Get("error.open_store_for_update", errorMessage);
                isOpeningStore = true;
            }
            else
            {
                string messageID = titleSceneParam.ReturnToTitleType == ReturnToTitleType.APPLICATION_QUIT ?
                    "error.application_quit" : "error.return_to_title";
                message = Text.Get(messageID, errorMessage, errorObj.ErrorCode.ToString());
            }


            AlertDialog dialog = null;
            Action OnOk = () =>
            {
                if (OnConfirm != null) OnConfirm();
                SceneSwitcher.SwitchScene(Scenes.Title, titleSceneParam);
            };

            if (isOpeningStore == true)
            {
                dialog = AlertDialog.OpenRenewal(null, defaultMessage, message, OnOk);
            }
            else
            {
                dialog = AlertDialog.OpenOk(null, defaultMessage, message, OnOk);
            }
            dialog.GrayMask = true;
        }

        /// <summary>
        /// Calls the core path with isViewUserID left at false, so the player ID is never shown
        /// here.
        /// </summary>
        static private void ErrorReturnToTitle(TransactionError errorObj, Action OnConfirm = null)
        {
            ErrorWithUserIDReturnToTitle(errorObj, OnConfirm);
        }

        /// <summary>
        /// Runs once the transaction queue is done and releases any guard set by a retry choice.
        /// </summary>
        static private void ProcessTransactionQueueFinished()
        {
            TouchGuardManager.UnguardAllIfNecessary(retryGuardKey);
        }

        static private void BeginCommunication(TransactionOption transactionOption)
        {
        }

        static private void EndCommunication(TransactionOption transactionOption)
        {
        }

        /// <summary>
        /// Looks up a localized key from most to least specific, Type.ApiCode.ErrorId and then
        /// Type.ErrorId, using enum names. For example,
        /// "MASTER_VERSION_CHANGED.SHOP_PRODUCTS_GET.STORE_SERVER_ERROR" is tried first. If neither
        /// key exists, the default error text is returned.
        /// </summary>
        static private string ConvertErrorMessage(TransactionError transactionError)
        {
            global::Debug.Log(transactionError.ErrorMessage + " : " + transactionError.ErrorId);

            var messageID = transactionError.TransactionErrorType.ToString() + "."
                + transactionError.ApiCode.ToString() + "."
                + transactionError.ErrorId.ToString();

            if (Text.ContainsKey(messageID) == true)
            {
                return Text.Get(messageID);
            }

            messageID = transactionError.TransactionErrorType.ToString() + "."
                + transactionError.ErrorId.ToString();

            if (Text.ContainsKey(messageID) == true)
            {
                return Text.Get(messageID);
            }

            return Text.Get("error.default_error_message");
        }

        /// <summary>
        /// After each scene switch, every SceneRoot that Unity's FindObjectsOfType returns (active
        /// loaded objects) is notified.
        /// </summary>
        static private void SceneSwitchCompleteHandler()
        {
            var handlers = UnityEngine.Object.FindObjectsOfType<Landetix.SceneRoot.SceneRoot>();
            foreach (var handler in handlers)
            {
                handler.SceneSwitchCompleted();
            }
        }

        /// <summary>
        /// Quit confirmation: Yes quits the application. The dialog's ColorFilter child is
        /// activated directly instead of setting GrayMask.
        /// </summary>
        static void CloseApp()
        {
            var dialog = AlertDialog.OpenYesNo(null, Text.Get("quit_game"), Text.Get("quit_game_message"), () => UnityEngine.Application.Quit());

            dialog.transform.FindChild("ColorFilter").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Read-only values handed to the title scene on return. ErrorWithUserIDReturnToTitle passes
    /// its isDefaultCommand flag as isOpeningStore, and LoadProductsInfo passes false.
    /// CauseErrorCode stays null when no code is given.
    /// </summary>
    public class TitleSceneParam
    {
        public TitleSceneParam(ReturnToTitleType returnToTitleType, SakashoErrorId errorID, bool isOpeningStore, string causeErrorCode = null)
        {
            this.ReturnToTitleType = returnToTitleType;
            this.SakashoErrorId = errorID;
            this.IsOpeningStore = isOpeningStore;
            this.CauseErrorCode = causeErrorCode;
        }
        public ReturnToTitleType ReturnToTitleType { get; private set; }
        public SakashoErrorId SakashoErrorId { get; private set; }
        public bool IsOpeningStore { get; private set; }
        public string CauseErrorCode { get; private set; }
    }
}
