/*
 * Confirmation dialog for sending a friend request to one player. Initialize shows that player as
 * a friend cell marked RequestSent and wires the Yes and No buttons. Yes starts SendFriendRequest,
 * which guards touches, shows a loading indicator and runs a send-request job. The job's callbacks
 * show a result alert and close the dialog, and on success also reload the data of an open
 * FriendWindow. The dialog is left inactive after Initialize.
 */
using UnityEngine;
using System.Collections;
using Landetix.Model.Friend;
using Landetix.GameComponent.Common.UI;
using TeldaRel.Transaction;
using TeldaRel.Localize;
using Landetix.Dao.MutableDao;
using TeldaRel;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Friend
{
    public class SendRequestFromProfileView : GameDialogBase
    {
        private const string ShowTouchGuardKey = "SendRequestToHelperView.Show";
        private const string HideTouchGuardKey = "SendRequestToHelperView.Hide";

        [SerializeField]
        private GameObject friendCellPrefab;
        [SerializeField]
        private Transform cellParent;

        [SerializeField]
        private UIButton yesButton;
        [SerializeField]
        private UIButton noButton;

        private FriendListCell friendListCell;
        private AlertDialog quitApplicationDialog;

        public void Initialize(FriendCharacterModel friendCharacterModel)
        {
            long currentTime = DateUtil.UnixTime() / 1000;
            GameObject prefab = this.friendCellPrefab;
            var friendCellGo = NGUITools.AddChild(cellParent.gameObject, prefab);
            friendListCell = friendCellGo.GetComponent<FriendListCell>();
            // The cell gets the resource cache from CachedResourceManager and one timestamp, but
            // no delete callback, TimeLine or timing delegate.
            friendListCell.Initialize(
                Singleton<CachedResourceManager>.Instance.ResourceCache,
                new FrienedCharacterCellModel(friendCharacterModel, FriendRelation.RequestSent),
                currentTime,
                null,
                true,
                null,
                null);

            yesButton.onClick.Add(new EventDelegate(() =>
            {
                // The Yes close animation is set before sending so that any later Close plays it.
                // Both buttons are then disabled so the request cannot be sent twice.
                CloseAnimationName = "FriendSingleCellViewCloseYes";
                StartCoroutine(SendFriendRequest(friendCharacterModel));
                yesButton.isEnabled = false;
                noButton.isEnabled = false;
            }));

            noButton.onClick.Add(new EventDelegate(() =>
            {
                // No closes the dialog only while no quit-application dialog is tracked.
                if (quitApplicationDialog == null)
                {
                    Close();
                }
            }));

            gameObject.SetActive(false);
        }

        public override void Back()
        {
            Close();
        }

        private void HandleQuitApplicationDialogClosed()
        {
            // Unsubscribes itself and clears the field, so No can close the dialog again.
            quitApplicationDialog.OnDialogClosed -= HandleQuitApplicationDialogClosed;
            quitApplicationDialog = null;
        }

        private IEnumerator SendFriendRequest(FriendCharacterModel friendCharacterModel)
        {
            TouchGuardManager.Guard("SendRequestFromProfileView.SendFriendRequest");
            LoadingIndicator loadingIndicator = LoadingIndicator.Open(null, false, LoadingIndicatorTextType.Communicating);

            // Releases the touch guard and closes the loading indicator. It runs once the job
            // reports done, and again from each alert's close handler when the player dismisses
            // that alert.
            System.Action preCloseAction = () =>
            {
                TouchGuardManager.UnguardAllIfNecessary("SendRequestFromProfileView.SendFriendRequest");
                if (loadingIndicator != null)
                {
                    loadingIndicator.Close();
                }
            };

            TransactionObject.SakashoSendFriendRequestCallback onSuccess = (friendRequestCount) =>
            {
                // The success alert names the target owner, and the friend menu reload starts
                // right away rather than after the alert closes.
                AlertDialog alertDialog = AlertDialog.OpenOk(this.transform, null, Text.Get("friend.send_friend_request_success_description", friendCharacterModel.OwnerName));
                alertDialog.OnDialogClosed += () =>
                {
                    preCloseAction();
                    Close();
                };
                RefreshFriendMenu();
            };

            TransactionObject.SakashoSendFriendRequestSwallowCallback onSwallow = (errorID) =>
            {
                // A swallowed error shows no alert here and closes the dialog at once.
                preCloseAction();
                Close();
            };

            // Both limit errors show a localized alert and close the dialog only after the player
            // dismisses it.
            System.Action onErrorFriendListFull = () =>
            {
                AlertDialog alertDialog = AlertDialog.OpenOk(this.transform, null, Text.Get("SakashoError.SakashoFriend_SendFriendRequest.FRIEND_LIMIT_EXCEEDED"));
                alertDialog.OnDialogClosed += () =>
                {
                    preCloseAction();
                    Close();
                };
            };

            System.Action onErrorNotEnoughCapacity = () =>
            {
                AlertDialog alertDialog = AlertDialog.OpenOk(this.transform, null, Text.Get("friend.SakashoFriend_SendFriendRequest.NotEnoughCapacity"));
                alertDialog.OnDialogClosed += () =>
                {
                    preCloseAction();
                    Close();
                };
            };

            IJob sendFriendRequestJob = new SendFriendRequestJobCreator().Create(
                friendCharacterModel.OwnerPlayerID,
                onSuccess,
                onSwallow,
                onErrorFriendListFull,
                onErrorNotEnoughCapacity);
            JobManager.Run(sendFriendRequestJob);

            while (!sendFriendRequestJob.IsDone)
            {
                yield return null;
            }
            preCloseAction();
        }

        /// <summary>
        /// Finds a FriendWindow in the scene, and only if it is active with an agent, requests the
        /// friend list and the current page of sent requests. The page is clamped to at least 1, so
        /// page 0 becomes 1. Then the window's current view is refreshed.
        /// </summary>
        private void RefreshFriendMenu()
        {
            FriendWindow friendWindow = FindObjectOfType<FriendWindow>();
            if (friendWindow != null && friendWindow.gameObject.activeSelf && friendWindow.FriendAgent != null)
            {
                friendWindow.FriendAgent.GetFriendList();
                int sentRequestCurrentPage = friendWindow.FriendAgent.CurrentPageOfSentRequests;
                sentRequestCurrentPage = Mathf.Max(1, sentRequestCurrentPage);
                friendWindow.FriendAgent.GetSentRequests(sentRequestCurrentPage);

                if (friendWindow.CurrentView != null)
                {
                    friendWindow.CurrentView.Refresh();
                }
            }
        }
    }
}
