/*
 * Fetches the bulletin-board thread owned by one player and caches it in BbsModel under that
 * player's ID. The criteria target ThreadGroup "1", the same group SakashoBbsUpdateThread writes
 * into, and do not exclude blocked threads. Each player is expected to own at most one thread, so
 * Deserialize accepts zero or one result and throws on more.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Json = System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Bbs;
using Landetix.Model.Bbs;
using Landetix.Model;

namespace Landetix.TransactionObject
{

    /// <summary>
    /// A class to send sakasho-request : 掲示板スレッド取得
    /// </summary>
	public class SakashoBbsGetThreads : SakashoTransactionObject
	{
		SakashoBbsThreadCriteria threadCriteria;
		int threadOwnerID;
		/// <summary>
		/// Passed to GetThreads as its last numeric argument; Deserialize still rejects any
		/// response with more than one thread.
		/// </summary>
		int getThreadNum;
		
		System.Action onSuccessCallBack = ()=>{};
		System.Action onErrorCallBack = ()=>{};
		
		public SakashoBbsGetThreads(
			int    threadOwnerID,
			int    getThreadNum,
			System.Action onSuccessCallBack = null,
			System.Action onErrorCallBack = null)
		{
			threadCriteria = new SakashoBbsThreadCriteria();
			threadCriteria.Op                    = 0;
			threadCriteria.ThreadOwnerId         = threadOwnerID;
			threadCriteria.ThreadGroup           = "1";
			threadCriteria.ExcludeBlockedThreads = false;
			
			this.threadOwnerID  = threadOwnerID;
			this.getThreadNum   = getThreadNum;
			this.onSuccessCallBack = onSuccessCallBack;
			this.onErrorCallBack = onErrorCallBack;
		}
		
		protected override void SendSakashoRequest()
		{
			SakashoBbs.GetThreads(threadCriteria, 1, 0, 1, getThreadNum,
					new SakashoSystemCallback.OnSuccess(SakashoSuccessCallback), 
					new SakashoSystemCallback.OnError(SakashoErrorCallback));
			return;
		}

		protected override void OnSuccess()
		{
			if (onSuccessCallBack != null)
				onSuccessCallBack();
			return;
		}

		protected override void OnError()
		{
			if (onErrorCallBack != null)
				onErrorCallBack();
			return;
		}

		protected override void SetSakashoError(SakashoError error)
		{
			ErrorObj = new TransactionError(SakashoApiCode.bbs_get_threads, error);
			return;
		}

		protected override void Deserialize(string json)
		{
			var dict = ParseSakashoResponseCommon(json);
			var itemsList = (Json.IList)dict["threads"];
			
			// Zero threads only logs and returns, leaving the cache unchanged, and 2 threads
			// throws. Only a count of exactly 1 reaches the cache.
			if (itemsList.Count == 0)
			{
				BbsUtil.ColoredDebugLog("PlayerID : " + threadOwnerID + " do not have threads.", "cyan");
				return;
			}
			else if (itemsList.Count > 1)
			{
				throw new System.Exception("PlayerID : " + threadOwnerID + " can not have two or more threads.");
			}
			
			BbsModel bbsModel = ModelFacade.Get<BbsModel>();
			bbsModel.CacheBbsThreadData(itemsList, threadOwnerID);
			return;
		}
	}
}
