/*
 * Builds and owns a web view dialog whose pages can call into the game through the boumaru URL
 * scheme, which is handed to the router's registered actions. Game time is frozen whenever a page
 * starts loading and restored when the dialog is dismissed. Back presses and load errors both
 * dismiss it. LoadUrl records the last address, which the login action reloads after renewing the
 * session. ResetSessionCookie copies the stored session dictionary into cookies for the endpoint's
 * domain.
 */
#region Namespace
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using BridaFen.WebViewPlus.Ui;
using TeldaRel.Transaction;
using UnityEngine;
#endregion

namespace Landetix.Library.Boumaru {
	public class Boumaru {
		private const string UrlScheme = "boumaru";

		public Boumaru() {
			this.Router = new BoumaruRouter();
			this.Router.Add("/session_expired", new BoumaruActionLogin(this));
			this.Router.Add("/close", new BoumaruActionClose(this));

			this.Dialog = new WebViewDialog("BoumaruWebViewDialog");
			this.Dialog.SetSize(-1, -1, 17);
			this.Dialog.SetSizeUnitDip(true);
			this.Dialog.SetEnableMixedContentAllowMode(true);
			this.Dialog.GetJSBridge().AddScheme(UrlScheme, this.Router.Invoke);
			this.Dialog.OnPageStarted += delegate(WebView webView, Uri uri) {
				// A timeScale of 0 halts time-scaled updates; this runs on every page start, not
				// only the first.
				Time.timeScale = 0;
			};
			this.Dialog.OnDismiss += delegate(WebViewDialog webView) {
				Time.timeScale = 1;
			};
			this.Dialog.SetEnableKeyboard (false);
			this.Dialog.OnBackPressed += this.HandleDialogOnBackPressedEvent;
			this.Dialog.OnReceivedError += this.HandleDialogOnReceivedErrorEvent;

			// Called here so that any session already held in HeapManager is present as cookies
			// before the first page loads.
			this.ResetSessionCookie();
		}

		public WebViewDialog Dialog {
			get;
			private set;
		}

		public BoumaruRouter Router {
			get;
			private set;
		}

		public Uri LastUrl {
			get;
			set;
		}

		public void LoadUrl(string url) {
			// Building the Uri throws on a malformed or relative string before anything is loaded.
			this.LastUrl = new Uri(url);
			if (BoumaruUtils.BasicAuthenticationEnabled) {
				this.Dialog.SetBasicAuthInfo(this.LastUrl.ToString(), BoumaruUtils.BasicAuthenticationUser ?? string.Empty, BoumaruUtils.BasicAuthenticationPassword ?? string.Empty, BoumaruUtils.BasicAuthenticationRealm ?? string.Empty);
			}
			this.Dialog.LoadUrl(this.LastUrl.ToString(), true, true);
		}

		private void HandleDialogOnBackPressedEvent(WebViewDialog dialog) {
			dialog.Dismiss();
		}

		private void HandleDialogOnReceivedErrorEvent(WebView webview, int errorCode, string description, Uri failingUrl) {
			this.Dialog.Dismiss();
		}

		public void ResetSessionCookie() {
			object session = HeapManager.Get("BoumaruApiRequestFunction.Session");
			System.Collections.IDictionary sessionDictionary = null;
			if (session == null) {
				// When there is no stored session, or it is not a dictionary, the existing cookies
				// are left untouched.
				return;
			} else {
				sessionDictionary = session as System.Collections.IDictionary;
				if (sessionDictionary == null) {
					return;
				}
			}

			Dictionary<string, string> cookies = new Dictionary<string, string>();
			foreach (System.Collections.DictionaryEntry item in sessionDictionary) {
				// Each value gets a secure attribute appended, for example abc becomes abc;
				// secure. A null value would throw here.
				cookies.Add(item.Key.ToString(), item.Value.ToString() + "; secure");
			}
			Regex regex = new Regex(@"^https?://([^/]+)");
			string endpoint = BoumaruUtils.GetEndpoint();
			string domain = null;
			Match match = regex.Match(endpoint);
			if (match.Success) {
				domain = match.Groups[1].Value;
			} else {
				// Without a match, the cookie domain passed below is just a dot.
				domain = string.Empty;
			}
			WebViewCookie.SetCookies(endpoint, "." + domain, cookies);
		}
	}
}
