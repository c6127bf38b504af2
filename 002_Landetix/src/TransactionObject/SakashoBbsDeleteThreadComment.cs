/*
 * Asks the server to delete one comment, identified by thread ID and comment index, and on success
 * drops the matching cached comment entry. Besides success and error actions, it takes a swallow
 * action that receives a SakashoErrorId. OnSwallow reads the ErrorObj built in SetSakashoError,
 * and for one specific error ID it also removes the thread from the cache before reporting.
 */
using UnityEngine;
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
    /// A class to send sakasho-request : 掲示板コメント削除
    /// </summary>
	public class SakashoBbsDeleteThreadComment : SakashoTransactionObject
	{
		int threadID;
		int commentIndex;
		
		System.Action onSuccessCallBack = ()=>{};
		/// <summary>
		/// Receives the error ID when the transaction is swallowed, or SakashoErrorId.Unknown if no
		/// ErrorObj was recorded.
		/// </summary>
		System.Action<SakashoErrorId> onSwallowCallBack = (errorId)=>{};
		System.Action onErrorCallBack = ()=>{};
		
		public SakashoBbsDeleteThreadComment(
			int    threadID,
			int    commentIndex,
			System.Action onSuccessCallBack = null,
			System.Action<SakashoErrorId> onSwallowCallBack = null,
			System.Action onErrorCallBack = null)
		{
			this.threadID = threadID;
			this.commentIndex = commentIndex;
			
			this.onSuccessCallBack = onSuccessCallBack;
			this.onSwallowCallBack = onSwallowCallBack;
			this.onErrorCallBack = onErrorCallBack;
		}
		
		protected override void SendSakashoRequest()
		{
			SakashoBbs.DeleteThreadComment(threadID, commentIndex,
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

		protected override void OnSwallow()
		{
			if (onSwallowCallBack != null)
			{
				// ErrorObj is filled in SetSakashoError; when it is null the caller still gets a
				// value, Unknown.
				if (this.ErrorObj == null)
				{
					onSwallowCallBack(SakashoErrorId.Unknown);
				}
				else
				{
					// delete self thread if there is no comments that exists.
					if (this.ErrorObj.ErrorId == SakashoErrorId.ERR_BULLETIN_INVALID_COMMENT_INDEX_THE_REST_OF_SUCCESSED)
					{					
						BbsThreadData bbsThreadData = Dao.GetInstance<BbsThreadData>();
						if (bbsThreadData != null)
						{
							BbsModel bbsModel = ModelFacade.Get<BbsModel>();
							// The thread is found through BbsModel by threadID and removed from
							// the BbsThreadData DAO; a null lookup skips the removal.
							BbsThreadDataEntry entry = bbsModel.GetThread(threadID);
						
							if (entry != null)
							{
								bbsThreadData.DeleteEntry(entry);
							}
						}
					}
					// Runs for every recorded error ID, after any cache cleanup above, so the
					// callback sees the updated cache.
					onSwallowCallBack(this.ErrorObj.ErrorId);
				}
			}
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
			ErrorObj = new TransactionError(SakashoApiCode.bbs_delete_thread_comment, error);
			return;
		}

		protected override void Deserialize(string json)
		{
			BbsModel bbsModel = ModelFacade.Get<BbsModel>();
			// A null result leaves the cache untouched; only the one comment at commentIndex is
			// removed.
			BbsCommentDataEntry commentEntry = bbsModel.GetComment(threadID, commentIndex);
			
			if (commentEntry != null)
			{
				BbsCommentData bbsCommentData = Dao.GetInstance<BbsCommentData>();
				bbsCommentData.DeleteEntry(commentEntry);
			}
			return;
		}
	}
}
