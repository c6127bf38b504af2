/*
 * Shows one received friend request as a single cell with accept, refuse and back buttons, so it
 * must be set up through the two-argument Initialize that supplies the request. Accept and refuse
 * each start a coroutine that sends the request through friendAgent and then checks the agent's
 * condition property once per frame. While it waits, touch is guarded and a loading indicator is
 * shown. The onFinish delegate lifts the guard and closes the indicator in every outcome the
 * switch handles. Most outcomes end with friendWindow.GoBack, either at once or after an alert
 * dialog is closed.
 */
using TeldaRel.Localize;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Friend;
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Friend
{
	public class FriendRequestApprovalView : FriendViewBase
	{
		[SerializeField]
		private FriendListCell requestCellPrefab;

		[SerializeField]
		private Transform cellParent;

		[SerializeField]
		private UIButton acceptButton;

		[SerializeField]
		private UIButton refuseButton;

		[SerializeField]
		private FriendButtonAnimRoot goBackButtonAnimRoot;

		/// <summary>
		/// Holds the request being shown: its ID is sent to the agent, and its Name fills the
		/// success dialogs.
		/// </summary>
		private IFriendCellModel requestModel;

		/// <summary>
		/// Sealed and throwing, so the view cannot be set up without a request model; callers must
		/// use the overload below.
		/// </summary>
		public sealed override void Initialize(FriendWindow friendWindow)
		{
			throw new NotSupportedException("You also need to pass FriendRequestModel to initialize FriendRequestApprovalView.");
		}

		public void Initialize(FriendWindow friendWindow, IFriendCellModel friendRequestModel)
		{
			base.Initialize(friendWindow);
			// Assigned before InitializeCell and InitializeButtons run, because both the cell and
			// the button handlers read requestModel.
			this.requestModel = friendRequestModel;
			this.InitializeCell();
			this.InitializeButtons();
		}

		private void InitializeCell()
		{
			// Integer division by 1000 drops the last three digits of DateUtil.UnixTime, e.g.
			// 1700000000123 becomes 1700000000; the cell is given this value as its reference
			// time.
			long communicationUnixTime = DateUtil.UnixTime() / 1000L;
			FriendListCell friendListCell = FriendUtil.InstantiateChildUI<FriendListCell>(this.cellParent, this.requestCellPrefab, default(Vector3), default(Quaternion));
			friendListCell.Initialize(this.friendAgent.ResourceCache, this.requestModel, communicationUnixTime, null, false, null, null);
		}

		private void InitializeButtons()
		{
			this.acceptButton.onClick.Add(new EventDelegate(delegate
			{
				// Accept chooses its close animation up front; refuse sets the same animation only
				// after its success dialog is closed.
				base.CloseAnimationName = "FriendSingleCellViewCloseYes";
				base.StartCoroutine(this.AcceptFriendRequest());
			}));
			this.refuseButton.onClick.Add(new EventDelegate(delegate
			{
				base.StartCoroutine(this.RefuseFriendRequest());
			}));
			this.goBackButtonAnimRoot.Button.onClick.Add(new EventDelegate(delegate
			{
				this.friendWindow.GoBack();
			}));
		}

		protected override void PrepareOpen()
		{
			base.PrepareOpen();
			this.goBackButtonAnimRoot.Show(string.Empty, null);
		}

		protected override void PrepareClose()
		{
			base.PrepareClose();
			this.goBackButtonAnimRoot.Hide(string.Empty, null);
		}

		private IEnumerator RefuseFriendRequest()
		{
			TouchGuardManager.Guard("FriendRequestApprovalView.RefuseFriendRequest");
			LoadingIndicator loadingIndicator = null;
			// Captures the local loadingIndicator, so it closes whichever indicator was opened
			// later in the loop, if any.
			Action onFinish = delegate
			{
				TouchGuardManager.Unguard("FriendRequestApprovalView.RefuseFriendRequest");
				if (loadingIndicator != null)
				{
					loadingIndicator.Close();
				}
			};
			this.friendAgent.RefuseFriendRequest(this.requestModel.ID);
			bool isDone = false;
			while (!isDone)
			{
				switch (this.friendAgent.RefuseFriendRequestCondition)
				{
				case RefuseFriendRequestCondition.Initialized:
				case RefuseFriendRequestCondition.Waiting:
					// Opens at most one indicator however many frames the request stays in
					// Initialized or Waiting.
					if (loadingIndicator == null)
					{
						loadingIndicator = LoadingIndicator.Open(null, false, LoadingIndicatorTextType.Communicating);
					}
					yield return null;
					continue;
				case RefuseFriendRequestCondition.Available:
					// Ending the loop here leads to the success handling after the while.
					isDone = true;
					onFinish.Invoke();
					continue;
				case RefuseFriendRequestCondition.Swallowed:
					// Swallowed reloads the current page of received requests and goes back
					// straight away, without any dialog.
					this.friendAgent.GetReceivedRequests(this.friendAgent.CurrentPageOfReceivedRequests);
					this.friendWindow.GoBack();
					onFinish.Invoke();
					yield break;
				default:
					continue;
				}
			}
			// Reloads the received-request page so the list reflects the refusal, then shows the
			// player's name in a confirmation dialog.
			this.friendAgent.GetReceivedRequests(this.friendAgent.CurrentPageOfReceivedRequests);
			AlertDialog.OpenOk(base.transform, string.Empty, Text.Get("friend.refuse_friend_request_success_description", new object[]
			{
				this.requestModel.Name
			}), null, true, null, null, null, false).OnDialogClosed += delegate
			{
				base.CloseAnimationName = "FriendSingleCellViewCloseYes";
				this.friendWindow.GoBack();
			};
			yield break;
		}

		private IEnumerator AcceptFriendRequest()
		{
			TouchGuardManager.Guard("FriendRequestApprovalView.AcceptFriendRequest");
			LoadingIndicator loadingIndicator = null;
			Action onFinish = delegate
			{
				TouchGuardManager.Unguard("FriendRequestApprovalView.AcceptFriendRequest");
				if (loadingIndicator != null)
				{
					loadingIndicator.Close();
				}
			};
			// Sends the acceptance, then polls AcceptFriendRequestCondition each frame in the same
			// way as RefuseFriendRequest.
			this.friendAgent.AcceptFriendRequest(this.requestModel.ID);
			bool isDone = false;
			while (!isDone)
			{
				switch (this.friendAgent.AcceptFriendRequestCondition)
				{
				case AcceptFriendRequestCondition.Initialized:
				case AcceptFriendRequestCondition.Waiting:
					if (loadingIndicator == null)
					{
						loadingIndicator = LoadingIndicator.Open(null, false, LoadingIndicatorTextType.Communicating);
					}
					yield return null;
					continue;
				case AcceptFriendRequestCondition.Available:
					isDone = true;
					onFinish.Invoke();
					continue;
				// Both capacity-related errors show an alert and go back only when the player
				// closes it; the guard and indicator are released first through onFinish.
				case AcceptFriendRequestCondition.ErrorFriendListFull:
				{
					AlertDialog alertDialog = AlertDialog.OpenOk(base.transform, string.Empty, Text.Get("SakashoError.SakashoFriend_AcceptFriendRequest.FRIEND_LIMIT_EXCEEDED", new object[0]), null, true, null, null, null, false);
					alertDialog.OnDialogClosed += delegate
					{
						this.friendWindow.GoBack();
					};
					onFinish.Invoke();
					yield break;
				}
				case AcceptFriendRequestCondition.ErrorNotEnoughCapacity:
				{
					AlertDialog alertDialog = AlertDialog.OpenOk(base.transform, string.Empty, Text.Get("friend.SakashoFriend_AcceptFriendRequest.NotEnoughCapacity", new object[0]), null, true, null, null, null, false);
					alertDialog.OnDialogClosed += delegate
					{
						this.friendWindow.GoBack();
					};
					onFinish.Invoke();
					yield break;
				}
				case AcceptFriendRequestCondition.Swallowed:
					this.friendAgent.GetReceivedRequests(this.friendAgent.CurrentPageOfReceivedRequests);
					this.friendWindow.GoBack();
					onFinish.Invoke();
					yield break;
				}
			}
			// After a successful accept, both the friend list and the current page of received
			// requests are requested again before the dialog opens.
			this.friendAgent.GetFriendList();
			this.friendAgent.GetReceivedRequests(this.friendAgent.CurrentPageOfReceivedRequests);
			AlertDialog successDialog = AlertDialog.OpenOk(base.transform, string.Empty, Text.Get("friend.accept_friend_request_success_description", new object[]
			{
				this.requestModel.Name
			}), null, true, null, null, null, false);
			successDialog.OnDialogClosed += delegate
			{
				this.friendWindow.GoBack();
			};
			yield break;
		}
	}
}
