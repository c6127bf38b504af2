/*
 * Fetches the login bonus definitions, then the user's status for each one, then asks the server
 * to increment the login count for every bonus whose status entry reports CanReceiveNext. Each
 * step is an AsyncJob built from a nested wrapper whose Exec enqueues a request through
 * TransactionManager; the coroutine starts it with JobManager and waits for IsDone before going
 * on. A failed step is logged with Debug.LogError and the later steps are skipped; nothing is
 * thrown or returned to the caller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TeldaRel;
using TeldaRel.AssetBundle;
using TeldaRel.Transaction;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;
using Landetix.TransactionObject;

namespace Landetix.GameComponent.Login
{
	/// <summary>
	/// ログインボーナス
	/// </summary>
	public static class LoginBonus
	{
		/// <summary>
		/// ログインボーナスを受け取る
		/// </summary>
		/// <returns>The login bonus.</returns>
		public static IEnumerator FetchLoginBonus ()
		{
			// ログインボーナス情報を取得する
			AsyncJob<ITransactionRequest> getLoginBonusJob
				= new AsyncJob<ITransactionRequest> (
					new SakashoGetLoginBonusesWrapper ().Exec, "GetLoginBonus");

			JobManager.Run (getLoginBonusJob);
			// Yields one frame per loop so the caller's coroutine keeps polling without blocking;
			// every job below is waited on the same way.
			while (!getLoginBonusJob.IsDone) {
				yield return null;
			}

			if (getLoginBonusJob.IsSuccess) {
				// Only the first DAO in the result is read, and it is cast directly to
				// LoginBonusDao.
				LoginBonusDao loginBonusInfo
					= (LoginBonusDao)getLoginBonusJob.AsyncResult.DaoArray [0];

				List<int> loginBonusIdList = new List<int> ();
				loginBonusInfo.Entries<LoginBonusEntry> ().ForEach (e => {
					Debug.Log (e);
					loginBonusIdList.Add ((int)e.ID);
				});

				int[] loginBonusIds = loginBonusIdList.ToArray ();
				// An empty ID list ends the work here, so neither the status request nor the
				// increment request is sent.
				if (loginBonusIds != null && loginBonusIds.Length > 0) {
					AsyncJob<ITransactionRequest> getLoginBonusStatusesJob
						= new AsyncJob<ITransactionRequest> (
							new SakashoGetLoginBonusStatusesWrapper (loginBonusIds).Exec, "GetLoginBonusStatuses");

					JobManager.Run (getLoginBonusStatusesJob);
					while (!getLoginBonusStatusesJob.IsDone) {
						yield return null;
					}

					// Stays null when the status request fails, which makes the check below skip
					// the increment request.
					int[] unfetchedLoginBonusIds = null;
					if (getLoginBonusStatusesJob.IsSuccess) {
						UserLoginBonusStatus status
							= (UserLoginBonusStatus)getLoginBonusStatusesJob.AsyncResult.DaoArray [0];
						status.Entries<UserLoginBonusStatusEntry> ().ForEach (e => {
							Debug.Log (e);
						});

						// 受け取っていないログインボーナスを抜き出したID配列
						unfetchedLoginBonusIds = loginBonusIds.Where (id => {
							// Entries are looked up by the ID's decimal string, e.g. ID 5 uses key
							// "5"; only IDs whose entry reports CanReceiveNext are kept.
							UserLoginBonusStatusEntry entry
								= (UserLoginBonusStatusEntry)status.GetEntry (id.ToString ());
							return entry.CanReceiveNext;
						}).ToArray ();
					} else {
						Debug.LogError (getLoginBonusStatusesJob.ErrorObj);
					}

					if (unfetchedLoginBonusIds != null && unfetchedLoginBonusIds.Length > 0) {
						// ログインボーナス受取数を増加させる
						AsyncJob<ITransactionRequest> incrLoginCountJob
							= new AsyncJob<ITransactionRequest> (
								new SakashoIncrementLoginCountWrapper (unfetchedLoginBonusIds).Exec, "IncrementLoginCountInternal");

						JobManager.Run (incrLoginCountJob);
						while (!incrLoginCountJob.IsDone) {
							yield return null;
						}

						if (!incrLoginCountJob.IsSuccess) {
							Debug.LogError (incrLoginCountJob.ErrorObj);
						}
					}
				}

			} else {
				Debug.LogError (getLoginBonusJob.ErrorObj);
			}


			// Yields one last frame after all requests, whether they succeeded or not.
			yield return null;

		}

		// ログインボーナス取得リクエスト発行ラッパー
		class SakashoGetLoginBonusesWrapper
		{
			public SakashoGetLoginBonusesWrapper ()
			{
			}

			/// <summary>
			/// Passed to AsyncJob as a delegate, so the request is only enqueued when JobManager
			/// runs the job.
			/// </summary>
			public ITransactionRequest Exec ()
			{
				return TransactionManager.EnqueueAndExec (new SakashoGetLoginBonuses (1, 10, null));
			}
		}

		// ログインボーナス取得状況取得リクエスト発行ラッパー
		class SakashoGetLoginBonusStatusesWrapper
		{
			readonly int[] loginBonusIds;

			public SakashoGetLoginBonusStatusesWrapper (int[] loginBonusIds)
			{
				this.loginBonusIds = loginBonusIds;
			}

			public ITransactionRequest Exec ()
			{
				return TransactionManager.EnqueueAndExec (new SakashoGetLoginBonusStatuses (loginBonusIds, null));
			}
		}

		// ログインボーナス受取数増加リクエスト発行ラッパー
		class SakashoIncrementLoginCountWrapper
		{
			readonly int[] unfetchedLoginBonusIds;

			public SakashoIncrementLoginCountWrapper (int[] unfetchedLoginBonusIds)
			{
				this.unfetchedLoginBonusIds = unfetchedLoginBonusIds;
			}

			public ITransactionRequest Exec ()
			{
				return TransactionManager.EnqueueAndExec (new SakashoIncrementLoginCount (unfetchedLoginBonusIds));
			}
		}

	}
}
