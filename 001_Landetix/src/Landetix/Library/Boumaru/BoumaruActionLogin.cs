/*
 * Handles the /session_expired route by logging in again and reloading the last page. It removes
 * the cached token and session from HeapManager, then asks the Sakasho linkage service for a
 * player token. Inside a job it stores that token, posts a session transaction, stores the
 * returned session dictionary, and resets the session cookie before reloading Boumaru.LastUrl. A
 * failure at any step logs an error and dismisses the dialog.
 */
#region Namespace
using System.Collections.Generic;
using System.Collections;

using TeldaRel;
using TeldaRel.Transaction;

using Sakasho;
using Sakasho.JSON;

using Landetix.Library.Boumaru.Transaction;

using UnityEngine;
#endregion

namespace Landetix.Library.Boumaru {
	public class BoumaruActionLogin : IBoumaruAction {
		private Boumaru boumaru;
		private Dictionary<string, string> parameters;

		public BoumaruActionLogin(Boumaru boumaru) {
			this.boumaru = boumaru;
		}

		public void Execute(Dictionary<string, string> parameters) {
			// Both keys are cleared before the new token is requested, so a failed login leaves
			// neither value in HeapManager.
			HeapManager.Remove("BoumaruApiRequestFunction.GameServerToken");
			HeapManager.Remove("BoumaruApiRequestFunction.Session");
			this.parameters = parameters;
			SakashoGameServerLinkage.GetLinkagePlayerToken(HandleSakashoGameServerLinkageSuccessAction, HandleSakashoGameServerLinkageErrorAction);
		}

		private void HandleSakashoGameServerLinkageSuccessAction(string response) {
			// LastUrl is set only by Boumaru.LoadUrl, so a page opened through the dialog directly
			// cannot be reloaded, and the dialog closes instead.
			if (this.boumaru.LastUrl == null) {
				Debug.Log("LastUrl is null. (did you use Boumaru.Dialog.LoadUrl(url) directly? use Boumaru.LoadUrl(url).)");
				this.boumaru.Dialog.Dismiss();
				return;
			}

			System.Action onSuccess = delegate {
				// This runs only after the session has been stored, so the cookie reset finds the
				// fresh dictionary to copy.
				this.boumaru.ResetSessionCookie();
				System.Uri lastUrl = this.boumaru.LastUrl;
				if (lastUrl == null) {
					this.boumaru.Dialog.Dismiss();
				} else {
					System.UriBuilder uriBuilder = new System.UriBuilder(lastUrl);
					this.boumaru.LoadUrl(uriBuilder.Uri.ToString());
				}
			};
			System.Action<BoumaruPostSessionTransaction> onError = (sessionTransaction) => {
				BoumaruApiAsyncResult apiAsyncResult = sessionTransaction.ApiAsyncResult;
				string content = apiAsyncResult != null ? apiAsyncResult.ToString () : string.Empty;
				Debug.LogError ("BoumaruPostSessionTransaction failed. " + content);
				boumaru.Dialog.Dismiss ();
			};

			// The token exchange has to wait for a transaction, so it runs as a coroutine inside a
			// JobManager job.
			TeldaRel.Job job = new TeldaRel.Job(HandleSakashoGameServerLinkageSuccessActionRoutine(response, onSuccess, onError), "HandleSakashoGameServerLinkageSuccessAction");
			JobManager.Run(job);
		}

		private IEnumerator HandleSakashoGameServerLinkageSuccessActionRoutine(string response, System.Action onSuccess, System.Action<BoumaruPostSessionTransaction> onError) {
			string token = SakashoGameServerLinkageResponse.Parse(response).Token;
			HeapManager.Add("BoumaruApiRequestFunction.GameServerToken", token);

			BoumaruPostSessionTransaction sessionTransaction = new BoumaruPostSessionTransaction(token, null);
			TransactionJob sessionTransactionJob = new TransactionJob(sessionTransaction, "Anonymous", null, null);
			JobManager.Run(sessionTransactionJob);

			// Polls once per frame until the session transaction job finishes.
			while (!sessionTransactionJob.IsDone) {
				yield return null;
			}

			IDictionary sessionDictionary = sessionTransaction.SessionDictionary;

			// A failed job and a missing session dictionary are both treated as errors, and
			// neither stores anything.
			if (!sessionTransactionJob.IsSuccess || sessionDictionary == null) {
				if (onError != null) {
					onError(sessionTransaction);
				}

				yield break;
			}

			// Stored before onSuccess so that ResetSessionCookie can read it.
			HeapManager.Add("BoumaruApiRequestFunction.Session", sessionDictionary);

			if (onSuccess != null) {
				onSuccess();
			}
		}

		private void HandleSakashoGameServerLinkageErrorAction(SakashoError error) {
			Debug.LogError(string.Format ("Failed to execute SakashoGameServerLinkage. [{0}]", error.ToString()));
			boumaru.Dialog.Dismiss();
		}

		/// <summary>
		/// Holds the token and expiry parsed from the linkage JSON. LoginQuery formats them as
		/// token=value&amp;expired_at=value.
		/// </summary>
		private class SakashoGameServerLinkageResponse {
			private string token;
			private string expiredAt;

			public string LoginQuery {
				get {
					return string.Format("token={0}&expired_at={1}", this.token, this.expiredAt);
				}
			}

			public string Token {
				get {
					return this.token;
				}
			}

			public static SakashoGameServerLinkageResponse Parse(string response) {
				Hashtable responseObject = MiniJsonExtensions.hashtableFromJson(response);
				SakashoGameServerLinkageResponse instance = new SakashoGameServerLinkageResponse();
				// A missing key yields null from the Hashtable, and ToString then throws; that
				// exception bypasses onError.
				instance.token = responseObject["sakasho_player_game_linkage_token"].ToString();
				instance.expiredAt = responseObject["expired_at"].ToString();
				return instance;
			}
		}
	}
}
