/*
 * Asks the player whether to send a friend request to a helper, showing that helper in a
 * HelperListCell that cannot be clicked. Yes starts SendFriendRequest, which runs the request job
 * behind a touch guard and a loading indicator and closes the dialog once the result is known.
 * Success, a full friend list and a capacity error each show an OK dialog first, while a swallowed
 * error closes the dialog at once. No closes the dialog. The back action opens a quit-application
 * dialog instead of closing, and while that dialog is open No is ignored.
 */
using UnityEngine;
using System.Collections;
using Landetix.Model.Friend;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common;
using Landetix.TransactionObject;
using TeldaRel;
using TeldaRel.Localize;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.Friend
{
    public class SendRequestToHelperView : Landetix.GameComponent.Common.UI.GameDialogBase
    {
        const string ShowTouchGuardKey = "SendRequestToHelperView.Show";
        const string HideTouchGuardKey = "SendRequestToHelperView.Hide";

        [SerializeField]
        HelperListCell
            helperListCell;

        [SerializeField]
        AnimatedAlpha
            mainAnimatedAlpha;

        [SerializeField]
        GameObject
            cellParentGO;

        [SerializeField]
        UIButton
            yesButton,
            noButton;

        AlertDialog quitApplicationDialog;

        public void Initialize(FriendCharacterModel friendCharacterModel)
        {
            // The cell is loaded from a Resources prefab at run time. Passing null for onClick
            // disables its button, and the two false arguments leave it unselected and hide the
            // send-request button on the profile.
            var prefabHelperListCell = Resources.Load("Prefabs/Friend/HelperListCell", typeof(GameObject)) as GameObject;
            var helperListCellGO = NGUITools.AddChild(cellParentGO, prefabHelperListCell);
            helperListCell = helperListCellGO.GetComponent<HelperListCell>() ;
            helperListCell.Initialize(
                CachedResourceManager.Instance.ResourceCache,
                friendCharacterModel,
                false,
                null,
                false
            );

            // The close animation name is set before the request starts, so the later Close uses
            // the Yes variant; both buttons are then disabled so a second press cannot start
            // another request.
            yesButton.onClick.Add(new EventDelegate(() =>
            {
                CloseAnimationName = "SendRequestToHelperViewCloseYes";
                StartCoroutine(SendFriendRequest(friendCharacterModel));
                yesButton.isEnabled = false;
                noButton.isEnabled = false;
            }));

            noButton.onClick.Add(new EventDelegate(() =>
            {
                if (quitApplicationDialog == null) {
                    Close();
                };
            }));

            mainAnimatedAlpha.alpha = 0;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Back never closes this dialog. It keeps at most one quit dialog open, and that dialog's
        /// closed handler clears the reference so another can open later.
        /// </summary>
        public override void Back()
        {
            if (quitApplicationDialog == null) {
               quitApplicationDialog = AlertDialog.OpenQuitApplicationDialog();
               quitApplicationDialog.OnDialogClosed += HandleQuitApplicationDialogClosed;
            }
        }

        private void HandleQuitApplicationDialogClosed() 
        {
            quitApplicationDialog.OnDialogClosed -= HandleQuitApplicationDialogClosed;
            quitApplicationDialog = null;
        }

        IEnumerator SendFriendRequest(FriendCharacterModel friendCharacterModel)
        {
            TouchGuardManager.Guard("SendRequestToHelperView.SendFriendRequest");
            var loadingIndicator = LoadingIndicator.Open();

            // Releases the request's touch guard and closes the loading indicator. It runs when
            // the job finishes and again when a result dialog is closed.
            System.Action preCloseAction = () =>
            {
                TouchGuardManager.UnguardAllIfNecessary("SendRequestToHelperView.SendFriendRequest");

                if (loadingIndicator != null) {
                    loadingIndicator.Close();
                }
            };

            SakashoSendFriendRequestCallback onSuccess = (friendRequestCount) =>
            {
                var dialog = AlertDialog.OpenOk(transform, null,
                    Text.Get("friend.send_friend_request_success_description", friendCharacterModel.OwnerName));
                dialog.OnDialogClosed += () =>
                {
                    preCloseAction();
                    Close();
                };
            };

            SakashoSendFriendRequestSwallowCallback onSwallow = (errorID) =>
            {
                preCloseAction();
                Close();
            };

            System.Action onErrorFriendListFull = () =>
            {
                var dialog = AlertDialog.OpenOk(transform, null,
                    Text.Get("SakashoError.SakashoFriend_SendFriendRequest.FRIEND_LIMIT_EXCEEDED"));
                dialog.OnDialogClosed += () =>
                {
                    preCloseAction();
                    Close();
                };
            };

            System.Action onErrorNotEnoughCapacity = () =>
            {
                var dialog = AlertDialog.OpenOk(transform, null,
                    Text.Get("friend.SakashoFriend_SendFriendRequest.NotEnoughCapacity"));
                dialog.OnDialogClosed += () =>
                {
                    preCloseAction();
                    Close();
                };
            };

            // The job receives the helper's owner ID and one handler per outcome; each handler
            // ends in Close, either at once or after its OK dialog is closed.
            var sendFriendRequestJob = new SendFriendRequestJobCreator().
                Create(friendCharacterModel.OwnerPlayerID, 
                onSuccess, onSwallow, onErrorFriendListFull, onErrorNotEnoughCapacity);

            JobManager.Run(sendFriendRequestJob);
            while (!sendFriendRequestJob.IsDone) {
                yield return null;
            }

            // Runs once the job reports done, whichever handler was called.
            preCloseAction();
        }
    }
}
