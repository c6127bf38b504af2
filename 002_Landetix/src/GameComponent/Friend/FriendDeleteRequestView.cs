/*
 * Confirms cancelling a sent friend request. The cell model passed to the two-argument Initialize
 * is shown as a single cell above yes and no buttons. Yes starts a coroutine that asks the friend
 * agent to delete the request, then polls its DeleteFriendRequestCondition once per frame while
 * touch is guarded and a loading indicator is shown. On success the sent requests are refreshed
 * and a confirmation dialog opens, and closing that dialog returns to the previous view; no
 * returns at once.
 */
using TeldaRel;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Friend;
using System;
using System.Collections;
using UnityEngine;
using Localize = TeldaRel.Localize;

namespace Landetix.GameComponent.Friend
{
	public class FriendDeleteRequestView : FriendViewBase
	{
		[SerializeField]
		private FriendListCell friendCellPrefab;

		[SerializeField]
		private Transform cellParent;

		[SerializeField]
		private UIButton yesButton;

		[SerializeField]
		private UIButton noButton;

		private IFriendCellModel friendCellModel;

		/// <summary>
		/// The one-argument overload is sealed and always throws, so callers must use the overload
		/// that also takes the cell model.
		/// </summary>
		public sealed override void Initialize(Landetix.GameComponent.Friend.FriendWindow friendWindow)
		{
			throw new NotSupportedException("You also need to pass IFriendModel to initialize FriendDeleteRequestlView.");
		}

		public void Initialize(Landetix.GameComponent.Friend.FriendWindow friendWindow, IFriendCellModel friendModel)
		{
			base.Initialize(friendWindow);
			this.friendCellModel = friendModel;
			this.InitializeCell();
			this.InitializeButtons();
		}

		private void InitializeCell()
		{
			// The cell is built once, with the current time in seconds taken from the Unix time
			// divided by 1000.
			long currentTimeInSec = DateUtil.UnixTime() / 1000L;
			FriendListCell friendListCell = FriendUtil.InstantiateChildUI<FriendListCell>(this.cellParent, this.friendCellPrefab, default(Vector3), default(Quaternion));
			friendListCell.Initialize(this.friendAgent.ResourceCache, this.friendCellModel, currentTimeInSec, null, false, null, null);
		}

		private void InitializeButtons()
		{
			this.yesButton.onClick.Add(new EventDelegate(delegate
			{
				// Only the yes path sets this close animation name; the no path goes back with
				// whatever name was already set.
				this.CloseAnimationName = "FriendSingleCellViewCloseYes";
				base.StartCoroutine(this.DeleteFriendRequest());
			}));
			this.noButton.onClick.Add(new EventDelegate(delegate
			{
				this.friendWindow.GoBack();
			}));
		}

		private IEnumerator DeleteFriendRequest()
		{
			TouchGuardManager.Guard("FriendDeleteRequestView.DeleteFriendRequest");
			LoadingIndicator indicator = null;
			// Shared cleanup for both exits of the loop. The indicator is still null if the
			// request had already finished on the first poll, hence the null check.
			Action onFinish = delegate
			{
				TouchGuardManager.Unguard("FriendDeleteRequestView.DeleteFriendRequest");
				if (indicator != null)
				{
					indicator.Close();
				}
			};
			this.friendAgent.DeleteFriendRequest(this.friendCellModel.ID);
			bool isDone = false;
			while (!isDone)
			{
				switch (this.friendAgent.DeleteFriendRequestCondition)
				{
				case DeleteFriendRequestCondition.Initialized:
				case DeleteFriendRequestCondition.Waiting:
					if (indicator == null)
					{
						indicator = LoadingIndicator.Open(null, false, LoadingIndicatorTextType.Communicating);
					}
					yield return null;
					break;
				case DeleteFriendRequestCondition.Available:
					isDone = true;
					onFinish();
					break;
				// Swallowed ends early: the friend list and sent requests are refreshed and the
				// view goes back without the success dialog.
				case DeleteFriendRequestCondition.Swallowed:
					this.friendAgent.GetFriendList();
					this.friendAgent.GetSentRequests(this.friendAgent.CurrentPageOfSentRequests);
					this.friendWindow.GoBack();
					onFinish();
					yield break;
				}
			}
			this.friendAgent.GetSentRequests(this.friendAgent.CurrentPageOfSentRequests);
			AlertDialog dialog = AlertDialog.OpenOk(base.transform, string.Empty, Localize.Text.Get("friend.delete_friend_request_success_description", new object[]
			{
				this.friendCellModel.Name
			}), null, true, null, null, null, false);
			dialog.OnDialogClosed += delegate
			{
				this.friendWindow.GoBack();
			};
			yield break;
		}
	}
}
