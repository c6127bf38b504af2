/*
 * Creates a bulletin-board thread for the logged-in player through the Sakasho BBS API and, on
 * success, records it in BbsModel's cache. The constructor fixes every thread setting, and
 * SendSakashoRequest sends them with the base class's success and error handlers. Deserialize
 * rebuilds a thread record from the response's thread_id and those same settings. OnSuccess and
 * OnError forward to the optional caller callbacks.
 */
using Landetix.Dao.MutableDao;

using Landetix.Model;

using Landetix.Model.Bbs;




using System;

using System.Collections;

using System.Collections.Generic;



using TeldaRel.Transaction;



namespace Landetix.TransactionObject {

  public class SakashoBbsCreateThread : SakashoTransactionObject {



    private System.Action onSuccessCallBack = () => { };

    private System.Action onErrorCallBack = () => { };

    

    private SakashoBbsThreadInfo threadInfo;



    /// <summary>
    /// The callback parameters default to null and replace the no-op initial field values, so
    /// OnSuccess and OnError test for null. The title is the player ID in brackets; for example,
    /// player 123 gives "[ 123 ]". Comments are limited to 1 to 256 bytes and 10000 per thread, and
    /// ExpireDays is 60.
    /// </summary>
    public SakashoBbsCreateThread(

        System.Action onSuccessCallBack = null

        , System.Action onErrorCallBack = null

        ) {



      this.threadInfo = new SakashoBbsThreadInfo();

      this.threadInfo.Title = "[ " + SakashoLoginSetting.PlayerId + " ]";

      this.threadInfo.Detail = "掲示板";

      this.threadInfo.ThreadGroup = "1";

      this.threadInfo.MinCommentBytes = 1;

      this.threadInfo.MaxCommentBytes = 256;

      this.threadInfo.MaxComments = 10000;

      this.threadInfo.ExpireDays = 60;

      this.threadInfo.ThreadScore = 0;

      this.threadInfo.ReadPlayerIds = new int[] { };

      this.threadInfo.WritePlayerIds = new int[] { };

      this.threadInfo.UpdatePlayerIds = new int[] { };

      this.threadInfo.ApplyOwnerBlacklist = 1;



      this.onSuccessCallBack = onSuccessCallBack;

      this.onErrorCallBack = onErrorCallBack;

    }



    protected override void SendSakashoRequest() {

      SakashoBbs.CreateThread(

          this.threadInfo

          , SakashoSuccessCallback

          , SakashoErrorCallback

          );

    }



    protected override void OnSuccess() {

      if (null != onSuccessCallBack) {

        onSuccessCallBack();

      }

    }



    protected override void OnError() {

      if (null != onErrorCallBack) {

        onErrorCallBack();

      }

    }



    protected override void SetSakashoError(SakashoError error) {

      ErrorObj = new TransactionError(SakashoApiCode.CreateThread, error);

    }



    protected override void Deserialize(string json) {

      IDictionary dic = ParseSakashoResponseCommon(json);



      IList createdThreads = MakeThreadsList(dic);



      BbsModel bbsModel = ModelFacade.Get<BbsModel>();

      bbsModel.CacheBbsThreadData(createdThreads, SakashoLoginSetting.PlayerId);

    }



    /// <summary>
    /// Builds the single-entry list that CacheBbsThreadData takes. Only thread_id comes from the
    /// response. It is parsed through ToString, so a JSON number 42 or a string "42" both give 42.
    /// comments_count starts at 0 for a new thread, and the blacklist flag sent as 1 is cached as
    /// true.
    /// </summary>
    private IList MakeThreadsList(IDictionary dic) {

      List<Dictionary<string, object>> threadlist = new List<Dictionary<string, object>>();

      Dictionary<string, object> thread = new Dictionary<string, object>();



      thread.Add("thread_owner_id", SakashoLoginSetting.PlayerId);

      thread.Add("thread_id", int.Parse(dic["thread_id"].ToString()));

      thread.Add("comments_count", 0);

      thread.Add("min_comment_bytes", this.threadInfo.MinCommentBytes);

      thread.Add("max_comment_bytes", this.threadInfo.MaxCommentBytes);

      thread.Add("max_comments", this.threadInfo.MaxComments);

      thread.Add("apply_owner_blacklist", true);



      threadlist.Add(thread);



      return threadlist;

    }

  }

}
