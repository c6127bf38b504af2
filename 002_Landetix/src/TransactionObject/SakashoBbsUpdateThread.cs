/*
 * Creates or updates the current player's bulletin-board thread with a fixed configuration, then
 * caches a thread record built from the settings it sent. The constructor fills
 * SakashoBbsThreadInfo once: a title carrying SakashoLoginSetting.PlayerId, group "1", comments of
 * 1 to 256 bytes, the caller's comment limit, 60 expiry days, and empty read, write and update
 * player ID lists. Deserialize parses the response but builds the cached record locally and stores
 * it under the logged-in player's ID.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Json = System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Model.Bbs;
using Landetix.Model;

namespace Landetix.TransactionObject
{

    /// <summary>
    /// A class to send sakasho-request : 掲示板スレッド制作/更新
    /// </summary>
	public class SakashoBbsUpdateThread : SakashoTransactionObject
	{
		SakashoBbsThreadInfo threadInfo;
		int threadID;
		int maxComments;

		System.Action onSuccessCallBack = ()=>{};
		System.Action onErrorCallBack = ()=>{};
        public SakashoBbsUpdateThread(
			int    threadID,
			int    maxComments,
			System.Action onSuccessCallBack = null,
			System.Action onErrorCallBack = null)
		{
			this.threadID       = threadID;
			
			threadInfo = new SakashoBbsThreadInfo();
			// PlayerId is read once here, so the title reflects the login at construction, not at
			// send time.
			threadInfo.Title                 = "[ " + SakashoLoginSetting.PlayerId + " ] 's notice board.";
			threadInfo.Detail                = "Just a private notice board.";
			// Group "1" matches the criteria in SakashoBbsGetThreads, which filters on this group
			// when looking the thread up.
			threadInfo.ThreadGroup           = "1";
			threadInfo.MinCommentBytes       = 1;
			threadInfo.MaxCommentBytes       = 256;
			threadInfo.MaxComments           = maxComments;
			threadInfo.ExpireDays            = 60;
			threadInfo.ThreadScore           = 0;
			threadInfo.ReadPlayerIds         = new int[]{};
			threadInfo.WritePlayerIds        = new int[]{};
			threadInfo.UpdatePlayerIds       = new int[]{};
			threadInfo.ApplyOwnerBlacklist   = 1;
			
			this.onSuccessCallBack = onSuccessCallBack;
			this.onErrorCallBack = onErrorCallBack;
		}

		protected override void SendSakashoRequest()
		{
			SakashoBbs.UpdateThread(threadID, threadInfo, 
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
			ErrorObj = new TransactionError(SakashoApiCode.bbs_update_thread, error);
			return;
		}
		
		protected override void Deserialize(string json)
		{
			var dict = ParseSakashoResponseCommon(json);
			// The record mirrors the values sent rather than fields of the response.
			Json.IList itemsList = MakeThreadsList(dict); 
			
			BbsModel bbsModel = ModelFacade.Get<BbsModel>();
			bbsModel.CacheBbsThreadData(itemsList, SakashoLoginSetting.PlayerId);
			return;
		}

		private Json.IList MakeThreadsList(Json.IDictionary dic)
		{
			List<Dictionary<string, object>> itemsList = new List<Dictionary<string, object>>();
				
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("thread_owner_id",     SakashoLoginSetting.PlayerId); 
			dict.Add("thread_id",           threadID); 
			// The count starts at 0, and apply_owner_blacklist is true to match
			// ApplyOwnerBlacklist = 1 above.
			dict.Add("comments_count",      0); 
			dict.Add("min_comment_bytes",   threadInfo.MinCommentBytes);
			dict.Add("max_comment_bytes",   threadInfo.MaxCommentBytes); 
			dict.Add("max_comments",        threadInfo.MaxComments); 
			dict.Add("apply_owner_blacklist", true); 
			
			// A single-element list is returned so CacheBbsThreadData gets the same list shape as
			// the threads array in SakashoBbsGetThreads.
			itemsList.Add(dict);
			return itemsList;
		}
	}
}
