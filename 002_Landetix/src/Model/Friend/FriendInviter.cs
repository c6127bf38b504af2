using System;
using TeldaRel.Localize;
using UnityEngine;

namespace Landetix.Model.Friend
{
	/// <summary>
	/// Invites friends with the player's invite code: the invitation text, holding the code, is
	/// handed to the chosen service's posting page or app through the device's URL opener.
	/// </summary>
	public class FriendInviter
	{
		public void PostInvitation2Twitter(string inviteCode)
		{
			Application.OpenURL("https://twitter.com/intent/tweet?text=" + GetEscapedMessage(inviteCode));
		}

		public void PostInvitation2LINE(string inviteCode)
		{
			Application.OpenURL("line://msg/text/" + GetEscapedMessage(inviteCode));
		}

		public void PostInvitation2Facebook(string inviteCode)
		{
			Application.OpenURL("https://www.facebook.com/sharer/sharer.php?quote=" + GetEscapedMessage(inviteCode));
		}

		public void PostInvitation2Mail(string inviteCode)
		{
			Application.OpenURL("mailto:?body=" + GetEscapedMessage(inviteCode));
		}

		private static string GetEscapedMessage(string inviteCode)
		{
			return Uri.EscapeDataString(Text.Get("friend.invitation.message", inviteCode));
		}
	}
}
