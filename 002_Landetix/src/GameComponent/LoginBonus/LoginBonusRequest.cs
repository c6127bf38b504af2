/*
 * Fetches the player's current login bonuses through a chain of server requests run as coroutines.
 * It lists the bonuses, reads the statuses of their IDs, and sends a receive request for any
 * status that can be received, then reads the statuses again until none can be. After that it
 * reads each bonus's record in parallel to build LoginBonusModels. Initialize must set both
 * callbacks before GetCurrentLoginBonusModel starts the chain. Each step polls its
 * TransactionManager request every frame and calls errorCallback when an error object is present.
 * Data moves forward only through the Sakasho response callbacks, and success gets null when there
 * is no current bonus.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.TransactionObject;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;
using Landetix.Model.LoginBonus;

namespace Landetix.GameComponent.LoginBonus {
	/// <summary>
	/// ログインボーナスサーバーリクエスト
	/// </summary>
	public class LoginBonusRequest : GameBehaviour {
		/// <summary>
		/// Invoked without a null check at every failing step, so Initialize has to supply it.
		/// </summary>
		private LoginBonusRequestErrorCallback errorCallback;
		
		private LoginBonusRequestSuccessCallback successCallback;
		
		private bool initialized;
		
		/// <summary>
		/// ログインボーナスを最大何件取得するか
		/// </summary>
		private readonly int maxCount = 30;
		
		/// <summary>
		/// ログインボーナスを取得する際に何ページ目から最大_件取得するか(初期データの返却件数に合わせて、大きな数字にする)
		/// </summary>
		private readonly int page = 1;
		
		/// <summary>
		/// ログインボーナスリクエストのコンポーネントを初期化する。
		/// </summary>
		/// <param name="successCallback">リクエストが成功したときに呼ばれるコールバック</param>
		/// <param name="errorCallback">リクエストでエラーが起こったときに呼ばれるコールバック</param>
		public void Initialize(LoginBonusRequestSuccessCallback successCallback, LoginBonusRequestErrorCallback errorCallback) {
			this.successCallback = successCallback;
			this.errorCallback = errorCallback;
			// Checked by GetCurrentLoginBonusModel, which refuses to run before this point.
			initialized = true;
		}
		
		/// <summary>
		/// サーバーから現在のログインボーナスの状態を取得する
		/// </summary>
		public void GetCurrentLoginBonusModel() {
			if (!initialized) {
				Debug.LogError("this class is not initialized");
				return;
			}
			
			//受取待ちのレコードが1件以上あれば、受取リクエストを送って、レコードを再度取得する
			Action<List<UserLoginBonusStatusEntry>> getLoginBonusStatusesCallback = (userLoginBonusStatusEntries) => {
				ReceiveAndGetLoginBonusRecords(userLoginBonusStatusEntries, (loginBonusModels) => 
					successCallback(loginBonusModels));
			};

			Action<List<int>> getLoginBonusesCallback = (currentLoginBonusIds) => {
				// An empty list ends the chain as a success with a null model list, so the success
				// callback must accept null.
				if (currentLoginBonusIds.Count == 0) {
					//リクエストで取得されたログインボーナスのレコードがなくても、成功として返す。
					successCallback(null);
					return;
				}
				StartCoroutine(GetLoginBonusStatuses(currentLoginBonusIds.ToArray(), getLoginBonusStatusesCallback));
			};
			//リクエストで現在、受け取れるログインボーナスの一覧を取得する。
			StartCoroutine(GetLoginBonuses(getLoginBonusesCallback));
		}
		
		/// <summary>
		/// 現在のログインボーナスの一覧を取得する
		/// </summary>
		/// <returns>コルーチン</returns>
		/// <param name="callback">サーバー通信が成功したときに呼ばれるコールバック</param>
		private IEnumerator GetLoginBonuses(Action<List<int>> callback) {
			// The IDs reach the next step only through this response callback, not after the wait
			// loop below.
			var sakashoCallback = new SakashoGetLoginBonusesCallback((loginBonusDao) => {
				if (callback != null) {
					callback(GetCurrentLoginBonusIds(loginBonusDao));
				}
			});
			ITransactionRequest request = TransactionManager.EnqueueAndExec(new SakashoGetLoginBonuses (page, maxCount, sakashoCallback));
			
			while (!request.IsDone) {
				yield return null;
			}
			
			//サーバー通信でエラーが発生した時の挙動
			if (request.ErrorObj != null) {
				Debug.Log(request.ErrorObj);
				this.errorCallback();
			}
			yield break;
		}
		
		/// <summary>
		/// 現在受け取れるログインボーナスのIDを取得する
		/// </summary>
		/// <returns>現在、受け取れるログインボーナスのIDを</returns>
		/// <param name="loginBonusDao">リクエストで取得したログインボーナスを持つDao</param>
		private List<int> GetCurrentLoginBonusIds(LoginBonusDao loginBonusDao) {
			List<LoginBonusEntry> loginBonuses = loginBonusDao.Entries<LoginBonusEntry>();
				
			List<int> currentLoginBonusIds = new List<int>();
			loginBonuses.ForEach(loginBonus => {
				//不正なreset_atの場合は例外
				if (!LoginBonusUtil.IsCorrectResetTime(loginBonus.ResetAt)) {
					// A bonus whose reset hour differs from LoginBonusUtil.ResetTime throws inside
					// the response callback. That aborts the whole list instead of skipping the
					// one entry.
					throw new Exception("[" + loginBonus.ID + "] this login bonus is ResetAt:" + DateUtil.UnixTimeToLocalDateTime(loginBonus.ResetAt).Hour + ", but must be ResetAt: " + LoginBonusUtil.ResetTime);
				}
				currentLoginBonusIds.Add((int) loginBonus.ID);
			});
			
			
			return currentLoginBonusIds;			
		}
		
		/// <summary>
		/// 現在のログインボーナスの進捗を取得する
		/// </summary>
		/// <returns>The login bonus statuses.</returns>
		/// <param name="ids">取得したいログインボーナスのID一覧。</param>
		/// <param name="callback">Callback.</param>
		private IEnumerator GetLoginBonusStatuses(Int32[] ids, Action<List<UserLoginBonusStatusEntry>> callback) {
			var sakashoCallback = new SakashoGetLoginBonusStatusesCallback((userLoginBonusStatus) => {
				if (callback != null) {
					callback(userLoginBonusStatus.Entries<UserLoginBonusStatusEntry>());
				}
			});
			ITransactionRequest request = TransactionManager.EnqueueAndExec(new SakashoGetLoginBonusStatuses(ids, sakashoCallback));
			
			while (!request.IsDone) {
				yield return null;
			}
			if (request.ErrorObj != null) {
				Debug.Log(request.ErrorObj);
				errorCallback();
			}
			yield break;
		}
		
		/// <summary>
		/// ログインボーナスを受け取る
		/// サーバーに受け取りリクエストを送って、ログインボーナスを受け取る。
		/// 再度、ログインボーナスステータスを取得して、成功したらログインボーナスレコードを取得する
		/// </summary>
		/// <param name="list">前回のリクエストで取得したログインボーナスステータス一覧のうち、まだ受け取りできるもの</param>
		/// <param name="callback">Callback.</param>
		private void ReceiveAndGetLoginBonusRecords(List<UserLoginBonusStatusEntry> list, Action<List<LoginBonusModel>> callback) {
			// unreceivedIds holds only the entries that can be received now, while ids holds every
			// entry so the statuses read again cover all bonuses.
			List<int> unreceivedIds = new List<int>();
			List<int> ids = new List<int>();
			bool canReceiveNext = false;
			list.ForEach(entry => {
				//受取可能なID
				if (entry.CanReceiveNext) {
					unreceivedIds.Add((int) entry.ID);
					canReceiveNext = true;
				}
				
				ids.Add((int) entry.ID);
			});
			
			//受け取りと、現在のログインボーナスの進捗を取得する
			if (canReceiveNext) {
				// Recursion: after receiving, the statuses for all IDs are fetched again and this
				// method runs on them, ending once no entry has CanReceiveNext. For example, with
				// A (can receive) and B (cannot), it increments [A] and re-reads [A, B]; if
				// neither can be received then, it fetches the records for both.
				StartCoroutine(IncrementLoginCount(unreceivedIds.ToArray(), ()=> {
					StartCoroutine(GetLoginBonusStatuses(ids.ToArray(), (userLoginBonusStatusEntries) =>{
						ReceiveAndGetLoginBonusRecords(userLoginBonusStatusEntries, callback);
					}));
				}));
			} else {
				//受取できるログインボーナスなければ、そのままログインボーナスの状態を取得する
				StartCoroutine(GetLoginBonusRecords(list, callback));
			}
		}
		
		/// <summary>
		/// サーバーを通してログインボーナスを受け取る
		/// </summary>
		/// <returns>The login count.</returns>
		/// <param name="loginBonusIds">Login bonus identifiers.</param>
		/// <param name="callback">Callback.</param>
		private IEnumerator IncrementLoginCount(Int32[] loginBonusIds, Action callback) {
			ITransactionRequest request = TransactionManager.EnqueueAndExec(new SakashoIncrementLoginCount(loginBonusIds));
			
			while (!request.IsDone) {
				yield return null;
			}
			
			if (request.ErrorObj != null) {
				Debug.Log(request.ErrorObj);
				errorCallback();
				yield break;
			}
			
			// If the request finishes with no error object but without success, neither callback
			// runs and the chain ends here.
			if (request.IsSuccess) {
				callback();
			}			
		}
		
		/// <summary>
		/// 受取後のログインボーナスを取得する
		/// </summary>
		/// <returns>The login bonus records.</returns>
		/// <param name="list">Login bonus statuses.</param>
		/// <param name="callback">Callback.</param>
		private IEnumerator GetLoginBonusRecords(List<UserLoginBonusStatusEntry> list, Action<List<LoginBonusModel>> callback) {
			// One unstarted enumerator per status entry; they are driven together below.
			List<IEnumerator> coroutines = new List<IEnumerator>();
			List<LoginBonusModel> loginBonusModels = new List<LoginBonusModel>();
			list.ForEach(userLoginBonusStatusEntry => {
				var sakashoCallback = new SakashoGetLoginBonusRecordCallback((loginBonusEntry) => {
					Debug.Log("getLoginBonusRecord callback");
					// A model is appended whenever a record response arrives, pairing that
					// response with the status entry it was requested for.
					loginBonusModels.Add(new LoginBonusModel(userLoginBonusStatusEntry, loginBonusEntry));
				});
				var co = GetLoginBonusRecord((int) userLoginBonusStatusEntry.ID, sakashoCallback);
				coroutines.Add(co);
			});
				
			// All record requests run at the same time; when one fails, errorCallback fires, and
			// the callback is not called.
			IEnumerator getRecordsEnumerator = Library.Enumerator.GetParallelized(coroutines);
			while (getRecordsEnumerator.MoveNext()) {
				yield return getRecordsEnumerator.Current;
			}
			
			Debug.Log("GetLoginBonusRecords end");
			
			// Success is reported only if every status produced a model. For example, with 3
			// statuses and only 2 records returned, the callback is not called.
			if (callback != null && loginBonusModels.Count == list.Count) {
				callback(loginBonusModels);
			}
			yield break;
		}
		
		/// <summary>
		/// ログインボーナスを取得する
		/// </summary>
		/// <returns>The login bonus statuses.</returns>
		/// <param name="callback">Callback.</param>
		private IEnumerator GetLoginBonusRecord(int id, SakashoGetLoginBonusRecordCallback callback) {
			// Each record request reuses the same page and page size as the bonus list request.
			ITransactionRequest request = TransactionManager.EnqueueAndExec(new SakashoGetLoginBonusRecord (id, true, page, maxCount, callback));
			while (!request.IsDone) {
				yield return null;
			}
			
			if (request.ErrorObj != null) {
				Debug.Log(request.ErrorObj);
				errorCallback();
			}
			
			yield break;
		}
	}
}
