/*
 * Wraps an InviteCodePostView that uses the friend agent as its invite-code source. Opening this
 * view opens the inner one. Close closes the inner view first, and the inner view's closed event
 * then closes this view through base.Close.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using System;
using UnityEngine;

namespace Landetix.GameComponent.Friend
{
	public class FriendInviteCodePostView : FriendViewBase
	{
		[SerializeField]
		private InviteCodePostView inviteCodePostView;

		public override void Initialize(Landetix.GameComponent.Friend.FriendWindow friendWindow)
		{
			base.Initialize(friendWindow);
			IInviteCodeRetriever inviteCodeAgent = this.friendAgent;
			this.inviteCodePostView.Initialize(inviteCodeAgent, new Action(this.friendWindow.GoBack));
			base.OnDialogOpened += delegate
			{
				this.inviteCodePostView.Open();
			};
			this.inviteCodePostView.OnDialogClosed += delegate
			{
				base.Close();
			};
		}

		public override void Close()
		{
			this.inviteCodePostView.Close();
		}
	}
}
