using System;
using TeldaRel.Localize;
using Landetix.GameComponent.Other;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// Posts the player's invite code to a sharing service: Twitter, LINE and Facebook through
	/// their share addresses, mail through the device's mail program.
	/// </summary>
	public class FriendInviter
	{
		public void PostInvitation2Twitter(string inviteCode)
		{
			Application.OpenURL("https://twitter.com/intent/tweet?text=" + Uri.EscapeDataString(Message(inviteCode)));
		}

		public void PostInvitation2LINE(string inviteCode)
		{
			Application.OpenURL("line://msg/text/" + Uri.EscapeDataString(Message(inviteCode)));
		}

		public void PostInvitation2Facebook(string inviteCode)
		{
			Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=" + Uri.EscapeDataString(Text.Get("url.wiki.home"))
				+ "&quote=" + Uri.EscapeDataString(Message(inviteCode)));
		}

		public void PostInvitation2Mail(string inviteCode)
		{
			PostMessageSNS.PostMessage2Mail(Text.Get("friend.invitation.mail.title"), Message(inviteCode) + Environment.NewLine, Text.Get("url.wiki.home"), null);
		}

		private static string Message(string inviteCode)
		{
			return Text.Get("friend.invitation.message", inviteCode);
		}
	}
}
