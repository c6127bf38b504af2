/*
 * Entry view for invite codes. It has a back button whose animation root is shown on open and
 * hidden on close, a button that switches the friend window to the invite-code post view, and a
 * button that opens the invite-code web view dialog.
 */
using TeldaRel;
using Landetix.GameComponent.City;
using Landetix.GameComponent.Common;
using Landetix.Library;
using System;
using UnityEngine;

namespace Landetix.GameComponent.Friend
{
	public class FriendInviteCodePortalView : FriendViewBase
	{
		[SerializeField]
		private FriendButtonAnimRoot goBackButtonAnimRoot;

		[SerializeField]
		private UIButton goToInviteCodePostViewButton;

		[SerializeField]
		private UIButton openInviteCodeInputButton;

		public override void Initialize(Landetix.GameComponent.Friend.FriendWindow friendWindow)
		{
			base.Initialize(friendWindow);
			this.goBackButtonAnimRoot.Button.onClick.Add(new EventDelegate(delegate
			{
				this.friendWindow.GoBack();
			}));
			this.goToInviteCodePostViewButton.onClick.Add(new EventDelegate(delegate
			{
				this.friendWindow.GoToInviteCodePost();
			}));
			this.openInviteCodeInputButton.onClick.Add(new EventDelegate(delegate
			{
				this.OpenInviteCodeInput();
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

		private void OpenInviteCodeInput()
		{
			// Touch stays guarded until the callback passed to OpenInviteCodeDialog runs. That
			// callback then asks a PresentBoxController found in the scene, if there is one, to
			// resynchronise the mailbox.
			TouchGuardManager.Guard("FriendInviteCodeView.InviteCodeDialog");
			Singleton<WebViewManager>.Instance.OpenInviteCodeDialog(delegate(BridaFen.WebViewPlus.Ui.WebViewDialog webView)
			{
				TouchGuardManager.Unguard("FriendInviteCodeView.InviteCodeDialog");
				PresentBoxController presentBoxController = UnityEngine.Object.FindObjectOfType(typeof(PresentBoxController)) as PresentBoxController;
				if (presentBoxController != null)
				{
					presentBoxController.StartSyncMailBox();
				}
			});
		}
	}
}
