using System;
using UnityEngine;

namespace Landetix.GameComponent.Other
{
	/// <summary>
	/// Hands a message to the device's mail program through a mailto address; the page address
	/// follows the body.
	/// </summary>
	public static class PostMessageSNS
	{
		public static void PostMessage2Mail(string title, string body, string url, Action callback)
		{
			Application.OpenURL("mailto:?subject=" + Uri.EscapeDataString(title) + "&body=" + Uri.EscapeDataString(body + url));
			if (callback != null)
			{
				callback();
			}
		}
	}
}
