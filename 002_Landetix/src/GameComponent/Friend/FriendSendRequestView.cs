/*
 * Shows one searched player's cell and asks whether to send them a friend request. The view must
 * be set up through the two-argument Initialize, because the one-argument override throws. Yes
 * fires the request through the agent, then polls SendFriendRequestCondition each frame, showing a
 * loading indicator while waiting. Success and the already-friend case refresh the friend list and
 * sent requests and drop the player from the auto-search results. Every handled outcome returns to
 * the previous view, either directly or once an alert closes.
 */
using System;
using System.Collections;
using TeldaRel;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Animation;
using Landetix.Model.Friend;
using UnityEngine;
using Localize = TeldaRel.Localize;

namespace Landetix.GameComponent.Friend
{
	public class FriendSendRequestView : FriendViewBase
	{
		[SerializeField] private FriendListCell friendCellPrefab;
		[SerializeField] private Transform cellParent;
		[SerializeField] private UIButton yesButton;
		[SerializeField] private UIButton noButton;

		private IFriendCellModel friendSearchedPlayerModel;

		/// <summary>
		/// Sealed so subclasses cannot bring back the one-argument path; calling it always throws
		/// NotSupportedException.
		/// </summary>
		public sealed override void Initialize(FriendWindow friendWindow)
		{
			throw new NotSupportedException("You also need to pass IFriendModel to initialize FriendSendRequestlView.");
		}

		public void Initialize(FriendWindow friendWindow, IFriendCellModel friendModel)
		{
			base.Initialize(friendWindow);
			this.friendSearchedPlayerModel = friendModel;
			InitializeCell();
			InitializeButtons();
		}

		private void InitializeCell()
		{
			// Display-only cell: no tap callback and no timeline are passed.
			long currentTimeInSec = DateUtil.UnixTime() / 1000;
			var friendCell = FriendUtil.InstantiateChildUI<FriendListCell>(cellParent, friendCellPrefab);
			friendCell.Initialize(
				friendAgent.ResourceCache,
				friendSearchedPlayerModel,
				currentTimeInSec,
				null,
				false,
				null,
				null);
		}

		private void InitializeButtons()
		{
			yesButton.onClick.Add(new EventDelegate(() =>
			{
				// Set only on Yes, so this close animation plays only after a request attempt; No
				// leaves CloseAnimationName unchanged.
				CloseAnimationName = "FriendSingleCellViewCloseYes";
				StartCoroutine(SendFriendRequest());
			}));
			noButton.onClick.Add(new EventDelegate(() =>
			{
				friendWindow.GoBack();
			}));
		}

		private IEnumerator SendFriendRequest()
		{
			// The request is issued first, and the loop below reads its state.
			friendAgent.SendFriendRequest(friendSearchedPlayerModel.ID);
			TouchGuardManager.Guard("FriendSendRequestView.SendFriendRequest");

			LoadingIndicator loadingIndicator = null;
			Action onFinish = () =>
			{
				TouchGuardManager.Unguard("FriendSendRequestView.SendFriendRequest");
				if (loadingIndicator != null)
				{
					loadingIndicator.Close();
				}
			};
			bool isDone = false;
			while (!isDone)
			{
				switch (friendAgent.SendFriendRequestCondition)
				{
				case SendFriendRequestCondition.Initialized:
				case SendFriendRequestCondition.Waiting:
					if (loadingIndicator == null)
					{
						loadingIndicator = LoadingIndicator.Open();
					}
					yield return null;
					break;



				case SendFriendRequestCondition.Available:
					isDone = true;
					onFinish();
					break;



				// The friend list is full: an alert is shown and the view goes back when it
				// closes, with nothing refreshed.
				case SendFriendRequestCondition.ErrorFriendListFull:
					{
						var dialog = AlertDialog.OpenOk(transform,
							string.Empty,
							Localize.Text.Get("SakashoError.SakashoFriend_SendFriendRequest.FRIEND_LIMIT_EXCEEDED"));

						dialog.OnDialogClosed += () =>
						{
							friendWindow.GoBack();
						};
					}
					onFinish();
					yield break;



				case SendFriendRequestCondition.ErrorNotEnoughCapacity:
					{
						var dialog = AlertDialog.OpenOk(transform,
							string.Empty,
							 Localize.Text.Get("friend.SakashoFriend_SendFriendRequest.NotEnoughCapacity"));

						dialog.OnDialogClosed += () =>
						{
							friendWindow.GoBack();
						};
					}
					onFinish();
					yield break;


				// Already friends: both lists are refreshed and the player is removed from the
				// auto-search results, then the view goes back with no dialog.
				case SendFriendRequestCondition.ErrorAlreadyBecomeFriend:
					friendAgent.GetFriendList();
					friendAgent.GetSentRequests(friendAgent.CurrentPageOfSentRequests);
					friendAgent.RemoveLastSentIDFromAutoSearchedModels(friendSearchedPlayerModel.ID);
					friendWindow.GoBack();
					onFinish();
					yield break;



				// Swallowed: the player is dropped from the auto-search results and the view goes
				// back, with no refresh and no dialog.
				case SendFriendRequestCondition.Swallowed:
					friendAgent.RemoveLastSentIDFromAutoSearchedModels(friendSearchedPlayerModel.ID);
					friendWindow.GoBack();
					onFinish();
					yield break;
				}
			}
			// Reached only after Available. The lists are refreshed before the success dialog,
			// whose closing goes back.
			friendAgent.GetSentRequests(friendAgent.CurrentPageOfSentRequests);
			friendAgent.GetFriendList();
			friendAgent.RemoveLastSentIDFromAutoSearchedModels(friendSearchedPlayerModel.ID);

			var successDialog = AlertDialog.OpenOk(transform,
				string.Empty,
				Localize.Text.Get("friend.send_friend_request_success_description", friendSearchedPlayerModel.Name));

			successDialog.OnDialogClosed += () =>
			{
				friendWindow.GoBack();
			};
		}
	}
}
