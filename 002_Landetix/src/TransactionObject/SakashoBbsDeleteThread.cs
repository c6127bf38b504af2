/*
 * Asks the server to delete one bulletin-board thread by ID. When the response arrives, it removes
 * the locally cached own-thread entry and every cached comment that BbsModel lists for that
 * thread. Callers pass optional success and error actions, which the override hooks invoke, and
 * failures are tagged with the bbs_delete_thread API code.
 */
using UnityEngine;
using System.Collections.Generic;
using Json = System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Dao.MutableDao;
using Landetix.Model.Bbs;
using Landetix.Model;

namespace Landetix.TransactionObject
{
	using Dao = TeldaRel.Transaction.Dao;

    /// <summary>
    /// A class to send sakasho-request : 掲示板スレッド削除
    /// </summary>
	public class SakashoBbsDeleteThread : SakashoTransactionObject
	{
		int threadID;
		
		/// <summary>
		/// The constructor overwrites these no-op defaults with its arguments, null included, so
		/// each hook tests for null before invoking.
		/// </summary>
		System.Action onSuccessCallBack = ()=>{};
		System.Action onErrorCallBack = ()=>{};
		
		public SakashoBbsDeleteThread(
			int    threadID,
			System.Action onSuccessCallBack = null,
			System.Action onErrorCallBack = null)
		{
			this.threadID = threadID;
			
			this.onSuccessCallBack = onSuccessCallBack;
			this.onErrorCallBack = onErrorCallBack;
		}
		
		protected override void SendSakashoRequest()
		{
			// Completion is routed back through the base class's SakashoSuccessCallback and
			// SakashoErrorCallback rather than straight to the caller's actions.
			SakashoBbs.DeleteThread(threadID, 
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
			ErrorObj = new TransactionError(SakashoApiCode.bbs_delete_thread, error);
			return;
		}

		protected override void Deserialize(string json)
		{
			// Delete self thread.
			var bbsThreadDataDao = Dao.GetInstance<BbsThreadData>();
			if (bbsThreadDataDao != null) {
				// The thread removed is whichever entry the DAO reports as SelfEntry; threadID is
				// used only for the comment lookup below.
				BbsThreadDataEntry selfThreadEntry = bbsThreadDataDao.SelfEntry;
				if (selfThreadEntry != null) {
					bbsThreadDataDao.DeleteEntry(selfThreadEntry);
				}
			}

			// Delete the comments which were in the thread.
			BbsModel bbsModel = ModelFacade.Get<BbsModel>();
			List<BbsCommentDataEntry> toBeDeletedEntries = bbsModel.GetAllComments(threadID);
			var bbsCommentDataDao = Dao.GetInstance<BbsCommentData>();
			if (bbsCommentDataDao != null) {
				bbsCommentDataDao.DeleteEntries(toBeDeletedEntries);
			}
			return;
		}
	}
}
