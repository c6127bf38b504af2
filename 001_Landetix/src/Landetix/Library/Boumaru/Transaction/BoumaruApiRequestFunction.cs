/*
 * Sends one HTTP request to the game server endpoint as a job-driven coroutine and finalizes an
 * async result as a success or a classified error. Subclasses set Url, Form or PostBytes, and
 * optionally cookies and headers. RequestRoutine first ensures a session exists in HeapManager,
 * signs the request with a SHA-256 digest of the stored player token, URL and body, waits with a
 * timeout, and checks a response digest on success. When PostSessionIfUnauthorized is on, a
 * missing session or a 401 runs PostSessionRoutine and then reruns the whole routine, up to
 * MaxRetry times. The session and token live under HeapManager keys shared by every request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

using Sakasho.JSON;

using TeldaRel;
using TeldaRel.Transaction;

namespace Landetix.Library.Boumaru.Transaction
{
	public abstract class BoumaruApiRequestFunction : AsyncFunction<BoumaruApiAsyncResult>
	{
		/// <summary>
		/// Seconds, compared against UnityEngine.Time.time differences; the constructor copies it
		/// into Timeout.
		/// </summary>
		protected readonly float DefaultTimeout = 10f;
		/// <summary>
		/// With 2, the routine runs at most three times: the first attempt plus two reruns, because
		/// Retry refuses once RetryCount reaches MaxRetry.
		/// </summary>
		protected readonly int DefaultRetry = 2;
		
		public float Timeout { get; set; }
		/// <summary>
		/// When false, no session is posted on a missing session or a 401, and the response digest
		/// check is skipped.
		/// </summary>
		public bool PostSessionIfUnauthorized { get; set; }
		
		private const string responseDigestKey = "X-BOUMARU-RESPONSE-DIGEST";
		private const string requestDigestKey = "X-BOUMARU-REQUEST-DIGEST";

		/// <summary>
		/// HeapManager keys shared by all requests: a session removed or replaced here affects
		/// every later request.
		/// </summary>
		public const string SessionKey = "BoumaruApiRequestFunction.Session";
		public const string TokenKey = "BoumaruApiRequestFunction.GameServerToken";

		/// <summary>
		/// Set when the response digest check fails, so that OnError reports InvalidTransaction;
		/// the wait routine clears it for each attempt.
		/// </summary>
		private bool isInvalidResponse;
		private bool isInvalidRequest;
		
		/// <summary>
		/// Replaced on every attempt; the wait, status parsing and digest check all read the
		/// current instance.
		/// </summary>
		protected UnityEngine.WWW Www;
		
		protected string Url;
		protected UnityEngine.WWWForm Form;
		protected byte[] PostBytes;
		
		protected bool IsTimeout;
		protected bool IsError;

		protected IDictionary CookieDictionary;
		protected IDictionary HeaderDictionary;
		protected int MaxRetry;
		protected int RetryCount;

		public BoumaruApiRequestFunction()
		{
			this.isInvalidRequest = false;
			this.isInvalidResponse = false;
			this.Timeout = this.DefaultTimeout;
			this.PostSessionIfUnauthorized = true;
			this.CookieDictionary = null;
			this.HeaderDictionary = null;
			this.MaxRetry = this.DefaultRetry;
		}
		
		/// <summary>
		/// Resets the retry counter and starts RequestRoutine as a job without waiting for it. The
		/// result object returns at once, and the routine later finalizes AsyncResult through
		/// OnSuccess or OnError.
		/// </summary>
		protected override BoumaruApiAsyncResult CallFunction()
		{
			this.RetryCount = 0;
			
			// 非同期リクエスト用Jobを実行
			BoumaruApiAsyncResult asyncResult = new BoumaruApiAsyncResult();
			Job job = new Job(RequestRoutine(), "RequestJob");
			JobManager.Run(job);
				
			return asyncResult;
		}
		
		/// <summary>
		/// Starts a fresh RequestRoutine as a separate job, without awaiting it. After a true
		/// return the caller must stop, because the new job now owns the outcome. After false the
		/// caller reports the error itself.
		/// </summary>
		private bool Retry()
		{
			if (RetryCount >= MaxRetry) {
				UnityEngine.Debug.LogWarning("Max retry. Retry:" + RetryCount + " MaxRetry:" + MaxRetry);
				return false;
			}
			
			RetryCount++;
			Job job = new Job(RequestRoutine(), "RetryRequestJob");
			JobManager.Run(job);
			return true;
		}
		
		private IEnumerator RequestRoutine ()
		{
			this.isInvalidRequest = false;
			
			
			object sessionObj = HeapManager.Get(SessionKey);
			IDictionary sessionDict = null;
			if (sessionObj != null) {
				sessionDict = sessionObj as IDictionary;
			}
			
			// With no session, post one and rerun the whole routine, so the rerun reads the fresh
			// session. If posting failed, each rerun posts again until the limit makes this
			// routine report a status-0 error.
			if (sessionDict == null && this.PostSessionIfUnauthorized) {
				Job postSessionJob = new Job(PostSessionRoutine(null), "PostSession");
				yield return JobManager.Run(postSessionJob);

				if (Retry() == false) {
					OnError(0, null, null, null, false);
				}
				
				yield break;
			}
			
			//リクエスト生成と送信
			
			string url = BoumaruUtils.GetEndpoint() + Url;
			
			// The body is only used for the digest: PostBytes decoded as UTF-8, otherwise the form
			// data, otherwise an empty string.
			string body = null;
			if (this.PostBytes != null) {
				body = System.Text.Encoding.UTF8.GetString ( this.PostBytes );
			}
			else {
				body = (this.Form == null || this.Form.data == null) ? string.Empty : System.Text.Encoding.UTF8.GetString ( this.Form.data );
			}
            
			// The digest covers the relative Url, not the endpoint-prefixed url, followed by the
			// body.
			Dictionary<string, string> headers = MakeRequestHeader(sessionDict, MakeRequestDigest(this.Url, body));
					
			// Post data makes WWW send a POST; the null data of a GET request makes it a GET.
			if (this.PostBytes != null) {
				Www = new UnityEngine.WWW ( url, this.PostBytes, headers);
			}
			else {
				Www = new UnityEngine.WWW ( url, (this.Form != null) ? this.Form.data : null, headers);
			}
			
			
			// レスポンス待ち用Jobを実行
			Job waitJob = new Job (WaitResponseWithTimeoutRoutine (), "WaitJob");
			// Blocks until the wait job has set IsTimeout and IsError for this attempt.
			yield return JobManager.Run (waitJob);
			
			int statusCode = 0;
			// Status is parsed from the "STATUS" header line, e.g. "HTTP/1.1 401 Unauthorized"
			// or "401 Unauthorized" yields 401; anything else leaves statusCode 0.
			if (this.IsTimeout == false && Www.responseHeaders.ContainsKey("STATUS")) {
				System.Text.RegularExpressions.Regex statusCodeRegex = new Regex(@"^(?:HTTP/[\d.]+\s+)?([\d]+)");
				string statusCodeStr = Www.responseHeaders["STATUS"];
				string statusCodeNumberPart = null;
				Match match = statusCodeRegex.Match(statusCodeStr);
				if (match.Success) {
					statusCodeNumberPart = match.Groups[1].Value;
				}
				// A failed match leaves the number part null, TryParse fails and statusCode stays
				// 0.
				if (int.TryParse(statusCodeNumberPart, out statusCode) == false) {
					statusCode = 0;
				}
			}
			
			if (this.IsError) {
				if (this.IsTimeout) {

					OnError (0, null /* text */, null /* error */,null, true);

				} else if (Www.isDone) {

					// A 401 or an unreadable status drops the stored session, so the next request
					// posts a fresh one first.
					if (statusCode == 401 || statusCode == 0)
					{
						HeapManager.Remove(SessionKey);
					}
					
					// When the retry limit is already reached, control falls through and the 401
					// is reported as a ClientError.
					if (statusCode == 401 && this.PostSessionIfUnauthorized)
					{
						UnityEngine.Debug.Log("Session expired.");
						Job postSessionJob = new Job(PostSessionRoutine(null), "PostSession");
						yield return JobManager.Run(postSessionJob);
						
						if (Retry())
						{
							yield break;
						}
					}
					
					
					string text = null;
					string error = null;
					// With status 0, both text and error stay null. A failed read of text is only
					// logged, while a failed read of error becomes the error message.
					try {
						if (0 != statusCode) {
							text = Www.text;
						}
					} catch (System.Exception ex) {
						UnityEngine.Debug.LogWarning (ex.ToString ());
					}

					try {
						if (0 != statusCode) {
							error = Www.error;	
						}
					} catch (System.Exception ex) {
						error = ex.ToString();
					}
					OnError (statusCode, text, error, Www.responseHeaders, false);
				} else {
					// Finished neither by completion nor by timeout, the attempt reports status 0
					// with no text.
					OnError (0, null, null, Www.responseHeaders, false);
				}
				
			} else {
				// 03-1-12-　レスポンスダイジェストチェック
				if (this.PostSessionIfUnauthorized && IsResponseDigestValid() == false)
				{
					// A mismatch on a 200, for example, lands in OnError's invalid-response branch
					// and ends as InvalidTransaction.
					this.isInvalidResponse = true;
					OnError (statusCode, Www.text, "Response digest not match.", Www.responseHeaders, false);
					yield break;
				}
				
				OnSuccess (statusCode, Www.text, Www.responseHeaders);
			}
			
		}
		
		/// <summary>
		/// Header order: ACCEPT, then caller headers, then a COOKIE built from the session entries
		/// (unescaped) followed by the extra cookie entries (escaped), joined with ';'. For
		/// example, session {sid: abc} and cookie {lang: ja} give "sid=abc;lang=ja". A caller
		/// header named COOKIE or AUTHORIZATION with the same case takes precedence over the
		/// generated one.
		/// </summary>
		private Dictionary<string, string> MakeRequestHeader(IDictionary sessionDict, string requestDigest)
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();
			
			// Dictionary.Add throws on a duplicate key, so an extra header named exactly ACCEPT
			// throws.
			headers.Add("ACCEPT", "application/json");
			
			// 追加のヘッダを付与
			if (this.HeaderDictionary != null) {
				foreach (DictionaryEntry entry in this.HeaderDictionary) {
					headers.Add(entry.Key.ToString(), entry.Value.ToString());
				}
			}
			
			List<string> paramList = new List<string>();
			
			// セッションがあれば付与
			if (sessionDict != null)
			{
				foreach (DictionaryEntry entry in sessionDict) {
					paramList.Add(string.Format("{0}={1}", entry.Key.ToString(), entry.Value.ToString()));
				}
			}
			
			
			// 追加のCookie情報を付与
			if (this.CookieDictionary != null) {
				foreach (DictionaryEntry entry in this.CookieDictionary) {
					paramList.Add(string.Format("{0}={1}", UnityEngine.WWW.EscapeURL(entry.Key.ToString()), UnityEngine.WWW.EscapeURL(entry.Value.ToString())));
				}
			}

			// With no session and no cookies this is an empty string, and the COOKIE header is
			// still sent.
			string cookie = string.Join(";", paramList.ToArray());

			string cookieKey = "COOKIE";
			if (headers.ContainsKey(cookieKey) == false) {
				headers.Add(cookieKey, cookie);
			}
			
			// Without a stored player token, requestDigest is null and no digest header is sent.
			if (requestDigest != null && headers.ContainsKey(requestDigest) == false) {
				headers.Add(requestDigestKey, requestDigest);
			}
			
			if (BoumaruUtils.BasicAuthenticationEnabled) {
				string basicKey = "AUTHORIZATION";
				if (headers.ContainsKey(basicKey) == false) {
					string basicAuthUser = BoumaruUtils.BasicAuthenticationUser ?? string.Empty;
					string basicAuthPassword = BoumaruUtils.BasicAuthenticationPassword ?? string.Empty;
					string base64;
					// The user and password are joined as "user:password", with null replaced by
					// empty, and passed through the ToBase64String extension.
					base64 = string.Format("{0}:{1}", basicAuthUser, basicAuthPassword).ToBase64String();
					headers.Add(basicKey, string.Format("Basic {0}", base64));
				}
			}
				
			return headers;
		}

		/// <summary>
		/// Polls once per frame until WWW finishes or Timeout seconds pass. For example, with
		/// Timeout 10 and a start at Time.time 3.0, IsTimeout is set from 13.0 on. Time.time is
		/// scaled game time, so timeScale 0 stalls the timeout.
		/// </summary>
		private IEnumerator WaitResponseWithTimeoutRoutine ()
		{
			float requestTime = UnityEngine.Time.time;
			this.IsError = false;
			this.IsTimeout = false;
			this.isInvalidResponse = false;

			while (Www.isDone == false) {
				if ((UnityEngine.Time.time - requestTime) < this.Timeout) {
					yield return null;
				}
				else {
					this.IsTimeout = true;
					break;
				}
			}
			
			// Either a WWW error or a timeout marks the attempt as failed; the caller then checks
			// IsTimeout first.
			if (Www.error != null || this.IsTimeout) {
				this.IsError = true;
			}
			
			yield return null;
		}
		
		/// <summary>
		/// Clears the token and session, then waits for the linkage token callback. It stores the
		/// token, runs the session transaction and stores the resulting session. The outcome is
		/// visible through HeapManager and the optional callback; the callers here pass null and
		/// read HeapManager.
		/// </summary>
		private IEnumerator PostSessionRoutine (Action<bool> callback)
		{
			HeapManager.Remove(TokenKey);
			HeapManager.Remove(SessionKey);
			
			bool waitingLinkage = true;
			string token = null;
			Action<string> onSuccess = (string response) => {
				// Cleared before parsing, so the wait loop ends even if parsing throws or the key
				// is missing.
				waitingLinkage = false;
				Hashtable dict = MiniJsonExtensions.hashtableFromJson(response);
				token = dict["sakasho_player_game_linkage_token"].ToString();
			};
			Action<SakashoError> onError = (SakashoError error) => {
				waitingLinkage = false;
			};
			SakashoGameServerLinkage.GetLinkagePlayerToken(new SakashoSystemCallback.OnSuccess(onSuccess), new SakashoSystemCallback.OnError(onError));
			while (waitingLinkage) {
				yield return null;
			}
			if (token == null) {
				if (callback != null) {
					callback(false);
				}
				yield break;
			}
			
			// Stored before the session post, so every digest computed from here on uses the new
			// token.
			HeapManager.Add(TokenKey, token);
			BoumaruPostSessionTransaction sessionTransaction = new BoumaruPostSessionTransaction(token,
				new TransactionCallback((ITransactionRequest request) => {
					// do nothing.
				}));
			TransactionJob sessionTransactionJob = new TransactionJob(sessionTransaction);
			
			JobManager.Run(sessionTransactionJob);
			while (sessionTransactionJob.IsDone == false) {
				yield return null;
			}
			
			IDictionary sessionDictionary = sessionTransaction.SessionDictionary;
			// On failure the token stays stored but no session is set, and the caller's retry
			// posts again.
			if (sessionTransactionJob.IsSuccess == false || sessionDictionary == null) {
				if (callback != null) {
					callback(false);
				}
				yield break;
			}
			
			HeapManager.Add(SessionKey, sessionDictionary);
			
			if (callback != null) {
				callback(true);
			}
			
			yield break;
		}
		
		private void OnSuccess (int responseCode, string json, Dictionary<string, string> responseHeader)
		{
			AsyncResult.Finalized (true, responseCode, json, responseHeader, null);
			UnityEngine.Debug.Log("Boumaru request success. AsyncResult: " + AsyncResult.ToString());
		}
		
		/// <summary>
		/// Classification order: timeout, then 4xx ClientError, then 5xx ServerError, then invalid
		/// response or request as InvalidTransaction, then everything else as Timeout. For example,
		/// 503 gives ServerError, and status 0 after an unfinished attempt gives Timeout.
		/// </summary>
		private void OnError (int responseCode, string json, string errorMessage, Dictionary<string, string> responseHeader, bool isTimeout)
		{
			TransactionError transactionError = null;
			
			if (isTimeout) {
				transactionError = new TransactionError (TransactionError.ErrorType.Timeout, errorMessage);
			}else if (400 <= responseCode && responseCode < 500) {
				// 4xx
				transactionError = new TransactionError (TransactionError.ErrorType.ClientError, errorMessage);
			}else if (500 <= responseCode && responseCode < 600) {
				// 5xx
				transactionError = new TransactionError (TransactionError.ErrorType.ServerError, errorMessage);
			}else if (this.isInvalidResponse) {
				// 不正な通信
				transactionError = new TransactionError (TransactionError.ErrorType.InvalidTransaction, errorMessage);
			}else if (this.isInvalidRequest) {
				// 不正なリクエスト
				transactionError = new TransactionError (TransactionError.ErrorType.InvalidTransaction, errorMessage);
			} else {
				transactionError = new TransactionError (TransactionError.ErrorType.Timeout, errorMessage);
			}
			
			
			AsyncResult.Finalized (false, responseCode, json, responseHeader, transactionError);
			UnityEngine.Debug.LogWarning("Boumaru request error. AsyncResult: " + AsyncResult.ToString());
		}
		
		/// <summary>
		/// The header value must equal MakeSha256 of the player token followed by the response
		/// text. A missing token or a missing header counts as a mismatch.
		/// </summary>
		private bool IsResponseDigestValid()
		{
			object token = HeapManager.Get(TokenKey);
			
			string playerToken = null;			
			if (token != null) {
				playerToken = token as string;
			}
			
			string computedDigest = (playerToken != null) ? this.MakeSha256(playerToken + Www.text) : null;
			
			string headerDigest = Www.responseHeaders.ContainsKey(responseDigestKey) ? Www.responseHeaders[responseDigestKey] : null;
			
			if (computedDigest == null || headerDigest == null || computedDigest != headerDigest) {
				UnityEngine.Debug.LogError(string.Format("Response digest validation failed. computed:{0} header:{1}", computedDigest, headerDigest));
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// The digest is the SHA-256 hash as 64 lowercase hex characters, whose UTF-8 bytes are
		/// Base64-encoded: 64 bytes give 88 characters, ending in "==". Then '+' becomes '-' and
		/// '/' becomes '_'. The padding stays, and the server must derive the same string.
		/// </summary>
		private string MakeSha256 (string sourceText)
		{
			if (sourceText == null) {
				return null;
			}

			byte[] sourceBytes = System.Text.Encoding.UTF8.GetBytes (sourceText);
			SHA256Managed sha = new SHA256Managed ();
			
			sha.Initialize ();
			
			byte[] hash = sha.ComputeHash (sourceBytes, 0, sourceBytes.Length);
			StringBuilder hashBuilder = new StringBuilder ();
			
			for (int i = 0; i < hash.Length; ++i) {
				hashBuilder.AppendFormat ("{0:x2}", hash [i]);
			}
			
			byte[] base64bytes = System.Text.Encoding.UTF8.GetBytes (hashBuilder.ToString ());
			string base64HashString = System.Convert.ToBase64String (base64bytes, 0, base64bytes.Length);
			
			string safeUrlBase64 = base64HashString.Replace ("+", "-").Replace ("/", "_").TrimEnd ('\n');
			
			return safeUrlBase64;
		}
		
		/// <summary>
		/// Returns null without a stored token; a null body is treated as empty, so a GET hashes
		/// token plus path only.
		/// </summary>
		private string MakeRequestDigest(string url, string body)
		{
			object token = HeapManager.Get(TokenKey);
			
			string playerToken = null;			
			if (token != null) {
				playerToken = token as string;
			}

			if (playerToken == null) {
				return null;
			}
			
			if (body == null) {
				body = string.Empty;
			}
			
			string hash = this.MakeSha256(playerToken + url + body);
			
			return hash;
		}
	}
}
