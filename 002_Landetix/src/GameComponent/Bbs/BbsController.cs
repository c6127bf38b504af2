/*
 * Drives a profile's bulletin board panel through a state machine: an optional first-visit
 * warning, then fetching or creating the profile owner's thread, then loading a page of comments
 * and the commenters' player data, then showing the comment scroll view and idling until a button
 * is pressed. Every transition goes through ChangeState. Network states advance from BbsComCaller
 * callbacks, while closing states poll in Execute until the hide animation and the scroll view are
 * gone. pageNum, hasNextPage and bbsThreadData are shared by all states and the spawned views. The
 * public Initialize overload must run first, because the states read profileUserModel and anchor.
 */
using TeldaRel.Scene;
using TeldaRel.Localize;
using TeldaRel.Transaction;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Profile;
using Landetix.Model.Bbs;
using Landetix.Model.Profile;
using System;
using UnityEngine;

namespace Landetix.GameComponent.Bbs
{
    /// <summary>
    /// Registered with HistoryManager as a back-key target, and Back behaves like the close button.
    /// </summary>
    public class BbsController : BbsStatefulObject<BbsController, BbsController.State>, IBackKeyAcceptable
    {
        [SerializeField]
        private GameObject prefabWarningDialog;
        [SerializeField]
        private GameObject prefabCommentScrollView;
        [SerializeField]
        private GameObject prefabCommentDialog;

        [SerializeField]
        private Animation buttonAnimation = null;

        [SerializeField]
        private UIButton toggleButton = null;
        [SerializeField]
        private GameObject debugButton = null;

        /// <summary>
        /// Parent for the spawned dialogs and alerts, and the target the UIRect is anchored to; the
        /// scroll view is parented to this object instead.
        /// </summary>
        private Transform anchor = null;

        private BbsModel bbsModel = null;

        private ProfileController profileCtrl = null;
        public ProfileController ProfileCtrl { get { return profileCtrl; } }
        private ProfileUserModel profileUserModel = null;

        /// <summary>
        /// Thread owned by the viewed profile's player. It stays null when the thread fetch fails
        /// on someone else's profile, and StateShowObject then disables the toggle button.
        /// </summary>
        private Dao.MutableDao.BbsThreadDataEntry bbsThreadData = null;

        private GameObject warningDialogObj = null;
        private GameObject commentScrollViewObj = null;
        private GameObject commentDialogObj = null;

        private UnicodeSupportChecker unicodeSupportChecker = null;

        /// <summary>
        /// Comment page currently shown, starting at 1. It is reset to 1 by Initialize, Refresh, a
        /// successful post and thread deletion.
        /// </summary>
        private int pageNum = 1;
        /// <summary>
        /// Set from the count returned when StateGetComment or StateDeleteComment requests page
        /// pageNum + 1: any comment on that page makes it true.
        /// </summary>
        private bool hasNextPage = false;
        /// <summary>
        /// Indexed by casting AnimationType, so the entries must stay in the order ShowButton,
        /// HideButton.
        /// </summary>
        private string[] animationName = { "BbsShowButton", "BbsHideButton" };
        /// <summary>
        /// Defaults to a no-op, but the public Initialize assigns whatever is passed, null
        /// included, so StateHideObject checks for null before calling it.
        /// </summary>
        private Action onCloseCallback = () => { };

        public enum State
        {
            WarningDialog,
            GetThread,
            CreateThread,
            DeleteThread,
            GetComment,
            GetPlayerName,
            ShowObject,
            Wait,
            Comment,
            DeleteComment,
            HideObject,
            Refresh,
            TurnPage,
        }

        public enum AnimationType
        {
            ShowButton,
            HideButton,
        }

        /// <summary>
        /// Fetches the model once, builds the state list only on the first call and reuses the
        /// state machine. Calling it again therefore restarts the flow at WarningDialog without
        /// duplicating states.
        /// </summary>
        public override void Initialize()
        {
            if (bbsModel == null)
            {
                bbsModel = Model.ModelFacade.Get<BbsModel>();
            }

            // Entries follow the State enum order one to one; keep both aligned when adding a
            // state.
            if (stateList.Count == 0)
            {
                stateList.Add(new StateWarningDialog());
                stateList.Add(new StateGetThread());
                stateList.Add(new StateCreateThread());
                stateList.Add(new StateDeleteThread());
                stateList.Add(new StateGetComment());
                stateList.Add(new StateGetPlayerName());
                stateList.Add(new StateShowObject());
                stateList.Add(new StateWait());
                stateList.Add(new StateComment());
                stateList.Add(new StateDeleteComment());
                stateList.Add(new StateHideObject());
                stateList.Add(new StateRefresh());
                stateList.Add(new StateTurnPage());
            }

            if (stateMachine == null)
            {
                stateMachine = new StateMachine<BbsController>(this);
            }

            // Every start, a re-initialization included, goes through the warning check first.
            ChangeState(State.WarningDialog);
        }

        /// <summary>
        /// Entry point for showing the board. It stores the context every state reads, clears
        /// paging and thread data left from a previous use, anchors this panel, and then starts the
        /// state machine.
        /// </summary>
        public void Initialize(ProfileController profileCtrl, ProfileUserModel profileUserModel, Transform anchorTransform, UnicodeSupportChecker unicodeSupportChecker, Action onCloseCallback = null)
        {
            // Registered for the back key before anything else; DestroyProfileTop and
            // DisableProfileTop are the calls here that unregister it.
            HistoryManager.PushBackableElem(this);

            this.profileCtrl = profileCtrl;
            this.profileUserModel = profileUserModel;
            anchor = anchorTransform;
            this.unicodeSupportChecker = unicodeSupportChecker;
            this.onCloseCallback = onCloseCallback;
            pageNum = 1;
            hasNextPage = false;
            bbsThreadData = null;
            gameObject.GetComponent<UIRect>().SetAnchor(anchor);
            Initialize();
        }

        /// <summary>
        /// Tears down every spawned dialog and view and clears the references, so later null checks
        /// such as the one in OnToggleButtonClick see nothing left.
        /// </summary>
        private void DestroyAllObject()
        {
            Destroy(warningDialogObj);
            Destroy(commentScrollViewObj);
            Destroy(commentDialogObj);

            warningDialogObj = null;
            commentScrollViewObj = null;
            commentDialogObj = null;
        }

        /// <summary>
        /// Destroys the profile screen's object when one is set, and removes both this controller
        /// and the profile controller from the back-key history.
        /// </summary>
        public void DestroyProfileTop()
        {
            if (profileCtrl != null)
            {
                Destroy(profileCtrl.gameObject);
            }
            HistoryManager.RemoveBackableElem(this);
			HistoryManager.RemoveBackableElem(profileCtrl);
        }

        /// <summary>
        /// Same unregistering as DestroyProfileTop, but the profile object is only deactivated and
        /// left alive.
        /// </summary>
        public void DisableProfileTop()
        {
            if (profileCtrl != null)
            {
                profileCtrl.gameObject.SetActive(false);
            }
            HistoryManager.RemoveBackableElem(this);
			HistoryManager.RemoveBackableElem(profileCtrl);
        }

        /// <summary>
        /// Returns whether the warning dialog was opened. That happens only on the logged-in
        /// player's own board and only while the model's skip flag is off. When it returns true,
        /// the flow continues only from the dialog's OnDialogClosed callback.
        /// </summary>
        private bool ShowWarningDialog()
        {
            if (profileUserModel.PlayerID == SakashoLoginSetting.PlayerId
                && bbsModel.IsSkipShowingBbsWarningDialog == false)
            {
                warningDialogObj = BbsUtil.SpawnPrefab(prefabWarningDialog, anchor);
                warningDialogObj.ToForefront();
                var warningDialog = warningDialogObj.GetComponent<BbsWarningDialog>();
                warningDialog.SetAnchor(anchor);
                warningDialog.OnDialogClosed = () =>
                {
                    ChangeState(State.GetThread);
                };
                warningDialog.Open();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the comment-entry dialog with the current thread and the unicode checker, and
        /// wires each outcome back into the state machine.
        /// </summary>
        private void ShowCommentDialog()
        {
            commentDialogObj = BbsUtil.SpawnPrefab(prefabCommentDialog, anchor);
            commentDialogObj.ToForefront();
            var commentDialog = commentDialogObj.GetComponent<BbsCommentDialog>();
            commentDialog.SetAnchor(anchor);
            commentDialog.Initialize(profileUserModel, bbsThreadData, unicodeSupportChecker);
            // Cancel goes straight to ShowObject when the model still holds comments for the
            // thread; otherwise it refetches them through GetComment.
            commentDialog.OnCancelAction = () =>
            {
                if (bbsModel.IsCommentExist(bbsThreadData.ThreadID))
                {
                    ChangeState(State.ShowObject);
                }
                else
                {
                    ChangeState(State.GetComment);
                }
            };
            // A successful post restarts paging at page 1 and reloads through GetComment, which
            // recomputes hasNextPage.
            commentDialog.OnCommentSuccessAction = () =>
            {
                pageNum = 1;
                hasNextPage = false;
                ChangeState(State.GetComment);
            };
            // Runs when the thread is full. The owner may answer Yes to delete it, which goes
            // through DeleteThread and then CreateThread, or No to keep it. A visitor can only
            // acknowledge. Every path closes the comment dialog before changing state.
            commentDialog.OnMaxCommentsAction = () =>
            {
                if (profileUserModel.IsOwn)
                {
					var title = Text.Get("bbs.title");
                    var dialogText = Text.Get("bbs.error.max_comments_self");
                    AlertDialog.OpenYesNo(
                        anchor,
                        title,
						dialogText,
                        () =>
                        {
                            commentDialog.Close();
                            ChangeState(State.DeleteThread);
                        },
                        () =>
                        {
                            commentDialog.Close();
                            ChangeState(State.ShowObject);
                        }
                    );
                }
                else
                {
                    var title = Text.Get("bbs.title");
                    var dialogText = Text.Get("bbs.error.max_comments_others");
                    AlertDialog.OpenOk(
                        anchor,
                        title,
						dialogText,
                        () =>
                        {
                            commentDialog.Close();
                            ChangeState(State.ShowObject);
                        }
                    );
                }
            };
            // A missing thread and a read refusal both close the board through HideObject.
            commentDialog.OnThreadNotFoundCallback = () =>
            {
                ChangeState(State.HideObject);
            };
            commentDialog.OnThreadReadNotAllowedCallback = () =>
            {
                OnThreadReadNotAllowedCallback();
            };
            commentDialog.Open();
        }

        /// <summary>
        /// Builds the comment list under this object rather than under the anchor, passing pageNum
        /// &gt; 1 and hasNextPage. For example, pageNum 1 with hasNextPage true passes false and
        /// true.
        /// </summary>
        private void SpawnCommentScrollView()
        {
            commentScrollViewObj = BbsUtil.SpawnPrefab(prefabCommentScrollView, gameObject.transform);
            commentScrollViewObj.ToForefront();
            var commentScrollView = commentScrollViewObj.GetComponent<BbsCommentScrollView>();
            commentScrollView.BbsCtrl = this;
            commentScrollView.Initialize(profileUserModel, bbsThreadData, pageNum > 1, hasNextPage, anchor);
            // The prev-page handler raises pageNum and the next-page handler lowers it; both
            // reload through TurnPage.
            commentScrollView.onClickPrevPageButton = () =>
            {
                pageNum += 1;
                ChangeState(State.TurnPage);
            };
            commentScrollView.onClickNextPageButton = () =>
            {
                // Decrements with a floor of 1. For example, pageNum 1 becomes 0 and Math.Max
                // brings it back to 1, so the reload shows page 1 again.
                pageNum = Math.Max(1, pageNum -= 1);
                ChangeState(State.TurnPage);
            };
        }

        /// <summary>
        /// First state after Initialize; when no dialog is shown it moves on to GetThread at once.
        /// </summary>
        private class StateWarningDialog : State<BbsController>
        {
            public override void Enter(BbsController owner)
            {
                if (!owner.ShowWarningDialog())
                {
                    owner.ChangeState(State.GetThread);
                }
            }

            public override void Execute(BbsController owner)
            {
                
            }

            public override void Exit(BbsController owner)
            {
                
            }
        }

        /// <summary>
        /// Requests the profile owner's threads, then on success reads the owner's thread back from
        /// the model by owner ID.
        /// </summary>
        private class StateGetThread : State<BbsController>
        {
            public override void Enter(BbsController owner)
            {
                Action onSuccessTargetPlayerCallback = () =>
                {
                    owner.bbsThreadData = owner.bbsModel.GetThreadByOwnerID((int)owner.profileUserModel.PlayerID);
                    owner.ChangeState(State.GetComment);
                };
                // On failure, the player's own board gets a thread created. A visitor's view goes
                // straight to ShowObject with bbsThreadData still null.
                Action onFailureCallback = () =>
                {
                    if (owner.profileUserModel.PlayerID == SakashoLoginSetting.PlayerId)
                    {
                        owner.ChangeState(State.CreateThread);
                    }
                    else
                    {
                        owner.ChangeState(State.ShowObject);
                    }
                };
                BbsComCaller.Instance.GetThreads((int)owner.profileUserModel.PlayerID, 1, onSuccessTargetPlayerCallback, onFailureCallback, true, true);
            }

            public override void Execute(BbsController owner)
            {
            }

            public override void Exit(BbsController owner)
            {
            }
        }

        /// <summary>
        /// Creates the owner's thread, reads it back from the model and shows it without fetching
        /// comments.
        /// </summary>
        private class StateCreateThread : State<BbsController>
        {
            public override void Enter(BbsController owner)
            {
                Action onSuccessCallback = () =>
                {
                    owner.bbsThreadData = owner.bbsModel.GetThreadByOwnerID((int)owner.profileUserModel.PlayerID);
                    owner.ChangeState(State.ShowObject);
                };
                BbsComCaller.Instance.CreateThread(onSuccessCallback, owner.gameObject.transform);
            }

            public override void Execute(BbsController owner)
            {
            }

            public override void Exit(BbsController owner)
            {
            }
        }

        /// <summary>
        /// Resets paging before deleting so the recreated thread starts on page 1; CreateThread
        /// runs once the deletion succeeds.
        /// </summary>
        private class StateDeleteThread : State<BbsController>
        {
            public override void Enter(BbsController owner)
            {
                owner.pageNum = 1;
                owner.hasNextPage = false;
                Action onSuccessCallback = () =>
                {
                    owner.ChangeState(State.CreateThread);
                };
                BbsComCaller.Instance.DeleteThread(onSuccessCallback, owner.gameObject.transform);
            }

            public override void Execute(BbsController owner)
            {
            }

            public override void Exit(BbsController owner)
            {
            }
        }

        /// <summary>
        /// Loads page pageNum first, then requests pageNum + 1 only to set hasNextPage from its
        /// count, then moves to GetPlayerName. Example: with pageNum 2 it fetches page 2 and then
        /// page 3, and a count of 0 on page 3 leaves hasNextPage false.
        /// </summary>
        private class StateGetComment : State<BbsController>
        {
            public override void Enter(BbsController owner)
            {
                Action onSuccessFirstCallback = () =>
                {
                    Action onSuccessSecondCallback = () =>
                    {
                        owner.ChangeState(State.GetPlayerName);
                    };
                    Action<int> finishWaitingSecondCallback = (int commentsCountSeconds) =>
                    {
                        owner.hasNextPage = commentsCountSeconds > 0;
                    };
                    BbsComCaller.Instance.GetThreadComments(owner.bbsThreadData.ThreadID, owner.pageNum + 1, 30, false, onSuccessSecondCallback, finishWaitingSecondCallback, () => owner.OnThreadReadNotAllowedCallback(), true, true, owner.gameObject.transform);
                };
                // The second request is issued only from this call's success callback, so the two
                // requests never overlap.
                BbsComCaller.Instance.GetThreadComments(owner.bbsThreadData.ThreadID, owner.pageNum, 30, true, onSuccessFirstCallback, null, () => owner.OnThreadReadNotAllowedCallback(), true, true, owner.gameObject.transform);
            }

            public override void Execute(BbsController owner)
            {
            }

            public override void Exit(BbsController owner)
            {
            }
        }

        /// <summary>
        /// Requests player data for every commenter in the thread and then shows the board. With no
        /// commenter IDs, the network call is skipped and the board is shown at once.
        /// </summary>
        private class StateGetPlayerName : State<BbsController>
        {
            public override void Enter(BbsController owner)
            {
                Action onSuccessCallback = () =>
                {
                    owner.ChangeState(State.ShowObject);
                };
                var playerIDs = owner.bbsModel.GetPlayerIDsInAllComments(owner.bbsThreadData.ThreadID);
                if (playerIDs.Length == 0)
                {
                    owner.ChangeState(State.ShowObject);
                    return;
                }
                BbsComCaller.Instance.GetPlayerData(owner.bbsThreadData.ThreadID, playerIDs, onSuccessCallback);
            }

            public override void Execute(BbsController owner)
            {
            }

            public override void Exit(BbsController owner)
            {
            }
        }

        /// <summary>
        /// Enables the name toggle only when there is a thread with comments. It then plays the
        /// show animation, spawns the list and, on the player's own board, records the last-opened
        /// time.
        /// </summary>
        private class StateShowObject : State<BbsController>
        {
            public override void Enter(BbsController owner)
            {
                if (owner.bbsThreadData == null ||
                    owner.bbsModel.IsCommentExist(owner.bbsThreadData.ThreadID) == false)
                {
                    owner.toggleButton.isEnabled = false;
                }
                else
                {
                    owner.toggleButton.isEnabled = true;
                }
                owner.buttonAnimation.Play(owner.animationName[(int)AnimationType.ShowButton]);
                owner.SpawnCommentScrollView();

                if (owner.profileUserModel.IsOwn)
                {
                    owner.bbsModel.UpdateLastOpenedBbsTime();
                }
            }

            /// <summary>
            /// Stays in this state until the show animation ends, then idles in Wait.
            /// </summary>
            public override void Execute(BbsController owner)
            {
                if (!owner.buttonAnimation.isPlaying)
                {
                    owner.ChangeState(State.Wait);
                }
            }

            public override void Exit(BbsController owner)
            {
            }
        }

        /// <summary>
        /// Idle state while the board is open or after it closes; it is left only through the
        /// public button methods.
        /// </summary>
        private class StateWait : State<BbsController>
        {
            public override void Enter(BbsController owner) { }

            public override void Execute(BbsController owner) { }

            public override void Exit(BbsController owner) { }
        }

        /// <summary>
        /// Closing sequence before the comment dialog opens. Input is guarded from Enter to Exit,
        /// the hide animation plays, the list is closed, and Execute waits for both to finish.
        /// </summary>
        private class StateComment : State<BbsController>
        {
            private readonly string touchGuardKey = "BbsController.StateComment";

            public override void Enter(BbsController owner)
            {
                TouchGuardManager.Guard(touchGuardKey);
                owner.buttonAnimation.Play(owner.animationName[(int)AnimationType.HideButton]);
                if (owner.commentScrollViewObj != null)
                {
                    owner.commentScrollViewObj.GetComponent<BbsCommentScrollView>().Close();
                }
            }

            public override void Execute(BbsController owner)
            {
                // A destroyed Unity object compares equal to null, so this holds once the scroll
                // view has been torn down and the animation has stopped.
                if (!owner.buttonAnimation.isPlaying && owner.commentScrollViewObj == null)
                {
                    owner.DestroyAllObject();
                    owner.ShowCommentDialog();
                    owner.ChangeState(State.Wait);
                }
            }

            public override void Exit(BbsController owner)
            {
                TouchGuardManager.Unguard(touchGuardKey);
            }
        }

        /// <summary>
        /// Reloads the list after a comment deletion, stepping back a page when the current one has
        /// become empty.
        /// </summary>
        private class StateDeleteComment : State<BbsController>
        {
            enum LocalState { Out, GetComment, WaitCommunication };
            LocalState state;
            private readonly string touchGuardKey = "BbsController.StateDeleteComment";

            public override void Enter(BbsController owner)
            {
                TouchGuardManager.Guard(touchGuardKey);
                owner.buttonAnimation.Play(owner.animationName[(int)AnimationType.HideButton]);
                if (owner.commentScrollViewObj != null)
                {
                    owner.commentScrollViewObj.GetComponent<BbsCommentScrollView>().Close();
                }
                // LocalState is reset on every entry, so each deletion starts by waiting for the
                // close again.
                state = LocalState.Out;
            }

            public override void Execute(BbsController owner)
            {
                switch (state)
                {
                    case LocalState.Out:
                        if (!owner.buttonAnimation.isPlaying && owner.commentScrollViewObj == null)
                        {
                            owner.DestroyAllObject();
                            state = LocalState.GetComment;
                        }
                        break;
                    case LocalState.GetComment:
                        Action<int> onSuccessFirstCallback = (int commentsCountFirst) =>
                        {
                            // Example: deleting the only comment on page 3 returns a count of 0.
                            // pageNum becomes 2 and the local state goes back to GetComment, so
                            // the next Execute requests page 2. Page 1 is never stepped below.
                            if (commentsCountFirst == 0 && owner.pageNum > 1)
                            {
                                owner.pageNum = Math.Max(1, owner.pageNum -= 1);
                                state = LocalState.GetComment;
                                return;
                            }
                            Action onSuccessSecondCallback = () =>
                            {
                                owner.ChangeState(State.GetPlayerName);
                            };
                            Action<int> finishWaitingSecondCallback = (int commentsCountSeconds) =>
                            {
                                owner.hasNextPage = commentsCountSeconds > 0;
                            };
                            BbsComCaller.Instance.GetThreadComments(owner.bbsThreadData.ThreadID, owner.pageNum + 1, 30, false, onSuccessSecondCallback, finishWaitingSecondCallback, () => owner.OnThreadReadNotAllowedCallback(), true, true, owner.gameObject.transform);
                        };
                        // Unlike StateGetComment, the count arrives through the finish callback,
                        // the success slot is null and one flag is passed as false. The state then
                        // parks in WaitCommunication until a callback changes it.
                        BbsComCaller.Instance.GetThreadComments(owner.bbsThreadData.ThreadID, owner.pageNum, 30, true, null, onSuccessFirstCallback, () => owner.OnThreadReadNotAllowedCallback(), true, false, owner.gameObject.transform);
                        state = LocalState.WaitCommunication;
                        break;
                    case LocalState.WaitCommunication:
                        break;
                }
            }

            public override void Exit(BbsController owner)
            {
                TouchGuardManager.Unguard(touchGuardKey);
            }
        }

        /// <summary>
        /// Closes the board. Once the hide animation and the list are gone, it calls
        /// onCloseCallback, destroys the spawned objects and idles.
        /// </summary>
        private class StateHideObject : State<BbsController>
        {
            private readonly string touchGuardKey = "BbsController.StateHideObject";

            public override void Enter(BbsController owner)
            {
                TouchGuardManager.Guard(touchGuardKey);
                owner.buttonAnimation.Play(owner.animationName[(int)AnimationType.HideButton]);
                if (owner.commentScrollViewObj != null)
                {
                    owner.commentScrollViewObj.GetComponent<BbsCommentScrollView>().Close();
                }
            }

            public override void Execute(BbsController owner)
            {
                if (!owner.buttonAnimation.isPlaying && owner.commentScrollViewObj == null)
                {
                    if (owner.onCloseCallback != null)
                    {
                        owner.onCloseCallback();
                    }
                    owner.DestroyAllObject();
                    owner.ChangeState(State.Wait);
                }
            }

            public override void Exit(BbsController owner)
            {
                TouchGuardManager.Unguard(touchGuardKey);
            }
        }

        /// <summary>
        /// Refresh returns to page 1 and, once the list is closed, reloads comments through
        /// GetComment.
        /// </summary>
        private class StateRefresh : State<BbsController>
        {
            private readonly string touchGuardKey = "BbsController.StateRefresh";

            public override void Enter(BbsController owner)
            {
                TouchGuardManager.Guard(touchGuardKey);
                owner.pageNum = 1;
                owner.hasNextPage = false;
                owner.buttonAnimation.Play(owner.animationName[(int)AnimationType.HideButton]);
                owner.commentScrollViewObj.GetComponent<BbsCommentScrollView>().Close();
            }

            public override void Execute(BbsController owner)
            {
                if (!owner.buttonAnimation.isPlaying && owner.commentScrollViewObj == null)
                {
                    owner.DestroyAllObject();
                    owner.ChangeState(State.GetComment);
                }
            }

            public override void Exit(BbsController owner)
            {
                TouchGuardManager.Unguard(touchGuardKey);
            }
        }

        /// <summary>
        /// A page turn keeps the pageNum already set by the scroll view handlers and reloads once
        /// the list is closed.
        /// </summary>
        private class StateTurnPage : State<BbsController>
        {
            private readonly string touchGuardKey = "BbsController.StateTurnPage";

            public override void Enter(BbsController owner)
            {
                TouchGuardManager.Guard(touchGuardKey);
                owner.buttonAnimation.Play(owner.animationName[(int)AnimationType.HideButton]);
                owner.commentScrollViewObj.GetComponent<BbsCommentScrollView>().Close();
            }

            public override void Execute(BbsController owner)
            {
                if (!owner.buttonAnimation.isPlaying && owner.commentScrollViewObj == null)
                {
                    owner.DestroyAllObject();
                    owner.ChangeState(State.GetComment);
                }
            }

            public override void Exit(BbsController owner)
            {
                TouchGuardManager.Unguard(touchGuardKey);
            }
        }

        /// <summary>
        /// Public entry points for the UI buttons and the scroll view; each only requests a state
        /// change, and the states do the work.
        /// </summary>
        public void OnCloseButtonClick()
        {
            ChangeState(State.HideObject);
        }

        public void OnCommentButtonClick()
        {
            ChangeState(State.Comment);
        }

        public void OnRefreshButtonClick()
        {
            ChangeState(State.Refresh);
        }

        public void DeleteComment()
        {
            ChangeState(State.DeleteComment);
        }

        /// <summary>
        /// Ignored while no list exists, for example during a reload between DestroyAllObject and
        /// ShowObject.
        /// </summary>
        public void OnToggleButtonClick()
        {
            if (commentScrollViewObj == null)
            {
                return;
            }

            var commentScrollView = commentScrollViewObj.GetComponent<BbsCommentScrollView>();
            commentScrollView.ToggleName();
        }

        /// <summary>
        /// Shared by the comment requests and the comment dialog: a refused read closes the board.
        /// </summary>
        private void OnThreadReadNotAllowedCallback()
        {
            ChangeState(State.HideObject);
        }
       
        /// <summary>
        /// Back-key handling closes the board the same way the close button does.
        /// </summary>
        public void Back()
        {
            OnCloseButtonClick();
        }
    }
}
