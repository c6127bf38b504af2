/*
 * Fetches one page of comments for a thread and can store them in BbsModel's comment cache. The
 * criteria built in the constructor set WriterId to 0 and ExcludeDeleted to true. When caching is
 * on, each comment dictionary is first stamped with thread_id and thread_owner_id copied from the
 * response's thread object, and then the list is cached. Whether or not caching happens, the
 * deserialize action is told how many comments came back.
 */
using UnityEngine;
using System.Collections;
using Json = System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Dao.MutableDao;
using Landetix.Model.Bbs;
using Landetix.Model;

namespace Landetix.TransactionObject
{

    /// <summary>
    /// A class to send sakasho-request : 掲示板コメント取得
    /// </summary>
	public class SakashoBbsGetThreadComments : SakashoTransactionObject
	{
		int             threadID;
		int             page;
		int             num;
		/// <summary>
		/// Defaults to true; when false, Deserialize only counts the comments and leaves the cache
		/// alone.
		/// </summary>
		bool            isCacheCommentData;
		SakashoBbsCommentCriteria commentCriteria;
		
		System.Action onSuccessCallBack = ()=>{};
		System.Action<SakashoErrorId> onSwallowCallBack = (errorId)=>{};
		System.Action onErrorCallBack = ()=>{};
		/// <summary>
		/// Called from Deserialize with the size of the returned comment list, 0 when the page is
		/// empty, whether or not caching is on.
		/// </summary>
		System.Action<int> onDeserializeCallBack = (numberOfGottenComments)=>{};
		
		public SakashoBbsGetThreadComments(
			int    threadID, 
			int    page, 
			int    num, 
			bool   isCacheCommentData = true,
			System.Action onSuccessCallBack = null,
			System.Action<SakashoErrorId> onSwallowCallBack = null,
			System.Action onErrorCallBack = null,
			System.Action<int> onDeserializeCallBack = null)
		{
			this.threadID = threadID;
			this.page     = page;
			this.num      = num;
			
			// Criteria are fixed at construction; only threadID, page and num vary per request.
			commentCriteria = new SakashoBbsCommentCriteria();
			commentCriteria.WriterId       = 0;
			commentCriteria.ExcludeDeleted = true;
			
			this.isCacheCommentData = isCacheCommentData;
			
			this.onSuccessCallBack = onSuccessCallBack;
			this.onSwallowCallBack = onSwallowCallBack;
			this.onErrorCallBack = onErrorCallBack;
			this.onDeserializeCallBack = onDeserializeCallBack;
		}
		
		protected override void SendSakashoRequest()
		{
			SakashoBbs.GetThreadComments(threadID, commentCriteria, 0, page, num,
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
				if (this.ErrorObj == null)
				{
					onSwallowCallBack(SakashoErrorId.Unknown);
				}
				else
				{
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
			ErrorObj = new TransactionError(SakashoApiCode.bbs_get_thread_comments, error);
			return;
		}

		protected override void Deserialize(string json)
		{
			var dict = ParseSakashoResponseCommon(json);
			
			var itemsList = (Json.IList)dict["comments"];
			
			if (isCacheCommentData == true )
			{
				var threadDict = (Json.IDictionary)dict["thread"];
				// Stamping happens before caching because CacheBbsCommentData receives only the
				// list, not the thread object.
				itemsList = AddAddtionalInfo(threadDict, itemsList);
				
				BbsModel bbsModel = ModelFacade.Get<BbsModel>();
				bbsModel.CacheBbsCommentData(itemsList);
			}
			
			// AddAddtionalInfo returns the same list it modified, so this count is the number of
			// comments in the response in both branches.
			if (onDeserializeCallBack != null)
				onDeserializeCallBack(itemsList.Count);
			
			return;
		}
		
		private Json.IList AddAddtionalInfo(Json.IDictionary dict, Json.IList itemsList)
		{
			// Values go through ToString and int.Parse so any boxed numeric JSON type converts;
			// text that is not a whole number throws FormatException.
			int thread_id       = int.Parse(dict["thread_id"].ToString());
			int thread_owner_id = int.Parse(dict["thread_owner_id"].ToString());
			
			foreach (Json.IDictionary item in itemsList)
			{
				// Add mutates the response dictionaries in place, and under the IDictionary
				// contract it throws ArgumentException if a comment already has that key.
				item.Add("thread_id", thread_id);
				item.Add("thread_owner_id", thread_owner_id);
			}
			
			return itemsList;
		}
	}
}
