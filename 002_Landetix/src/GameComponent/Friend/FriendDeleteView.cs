/*
 * Confirms removing an existing friend. The cell model given to the two-argument Initialize is
 * shown as a single cell with yes and no buttons. Yes calls DeleteFriend on the friend agent, then
 * polls DeleteFriendCondition each frame under a touch guard and a loading indicator. Available
 * and Swallowed both end the wait the same way: the friend list is refreshed and a success dialog
 * opens, and closing it goes back. No goes back at once.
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
	public class FriendDeleteView : FriendViewBase
	{
		[SerializeField]
		private FriendListCell friendCellPrefab;

		[SerializeField]
		private Transform cellParent;

		[SerializeField]
		private UIButton yesButton;

		[SerializeField]
		private UIButton noButton;

		private IFriendCellModel friendModel;

		/// <summary>
		/// Sealed and always throws; only the overload that takes the cell model sets up this view.
		/// </summary>
		public sealed override void Initialize(Landetix.GameComponent.Friend.FriendWindow friendWindow)
		{
			throw new NotSupportedException("You also need to pass FriendModel to initialize FriendDeleteView.");
		}

		public void Initialize(Landetix.GameComponent.Friend.FriendWindow friendWindow, IFriendCellModel friendModel)
		{
			base.Initialize(friendWindow);
			this.friendModel = friendModel;
			this.InitializeCell();
			this.InitializeButtons();
		}

		private void InitializeCell()
		{
			long currentTimeInSec = DateUtil.UnixTime() / 1000L;
			FriendListCell friendListCell = FriendUtil.InstantiateChildUI<FriendListCell>(this.cellParent, this.friendCellPrefab, default(Vector3), default(Quaternion));
			friendListCell.Initialize(this.friendAgent.ResourceCache, this.friendModel, currentTimeInSec, null, false, null, null);
		}

		private void InitializeButtons()
		{
			this.yesButton.onClick.Add(new EventDelegate(delegate
			{
				// Only the yes path sets this close animation name; the no path keeps whatever
				// name was already set.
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
			// Here the delete is sent before the touch guard is raised, whereas the request view
			// raises the guard first.
			this.friendAgent.DeleteFriend(this.friendModel.ID);
			TouchGuardManager.Guard("FriendDeleteView.DeleteFriendRequest");
			LoadingIndicator indicator = null;
			Action onFinish = delegate
			{
				TouchGuardManager.Unguard("FriendDeleteView.DeleteFriendRequest");
				if (indicator != null)
				{
					indicator.Close();
				}
			};
			bool isDone = false;
			while (!isDone)
			{
				switch (this.friendAgent.DeleteFriendCondition)
				{
				case DeleteFriendCondition.Initialized:
				case DeleteFriendCondition.Waiting:
					if (indicator == null)
					{
						indicator = LoadingIndicator.Open(null, false, LoadingIndicatorTextType.Communicating);
					}
					yield return null;
					break;
				case DeleteFriendCondition.Available:
					isDone = true;
					onFinish();
					break;
				// Swallowed is handled exactly like Available, so the user still sees the success
				// dialog and the refreshed friend list.
				case DeleteFriendCondition.Swallowed:
					isDone = true;
					onFinish();
					break;
				}
			}
			this.friendAgent.GetFriendList();
			AlertDialog dialog = AlertDialog.OpenOk(base.transform, string.Empty, Localize.Text.Get("friend.delete_friend_success_description", new object[]
			{
				this.friendModel.Name
			}), null, true, null, null, null, false);
			dialog.OnDialogClosed += delegate
			{
				this.friendWindow.GoBack();
			};
			yield break;
		}
	}
}
