/*
 * Posts a comment to an existing bulletin-board thread through the Sakasho BBS API and mirrors the
 * result in BbsModel. The constructor stores the thread, owner and writer IDs and wraps the text
 * in a comment info. SendSakashoRequest sends it, and Deserialize caches the new comment and
 * raises the thread's cached comment count. The three callbacks report success, a swallowed error
 * with its ID, or a plain error.
 */
using Landetix.Dao.MutableDao;

using Landetix.Model;

using Landetix.Model.Bbs;




using System;

using System.Collections;

using System.Collections.Generic;



using TeldaRel.Transaction;



namespace Landetix.TransactionObject {

  public class SakashoBbsCreateThreadComment : SakashoTransactionObject {



    // コールバック

    private System.Action onSuccessCallBack = () => { };

    private System.Action<SakashoErrorId> onSwallowCallBack = errorId => { };

    private System.Action onErrorCallBack = () => { };



    private readonly int threadID;

    private readonly int threadOwnerID;

    private readonly SakashoBbsCommentInfo commentInfo;

    private readonly int writerID;



    /// <summary>
    /// Null arguments replace the no-op initial callbacks, which is why each override checks for
    /// null before calling.
    /// </summary>
    public SakashoBbsCreateThreadComment(

        int threadID,

        int threadOwnerID,

        string content,

        int writerID,

        System.Action onSuccessCallBack = null

        , System.Action<SakashoErrorId> onSwallowCallBack = null

        , System.Action onErrorCallBack = null

        ) {



      this.threadID = threadID;

      this.threadOwnerID = threadOwnerID;

      this.commentInfo = new SakashoBbsCommentInfo();

      this.commentInfo.Content = content;

      this.writerID = writerID;



      this.onSuccessCallBack = onSuccessCallBack;

      this.onSwallowCallBack = onSwallowCallBack;

      this.onErrorCallBack = onErrorCallBack;

    }



    protected override void SendSakashoRequest() {

      SakashoBbs.CreateThreadComment(

          this.threadID,

          this.commentInfo,

          SakashoSuccessCallback,

          SakashoErrorCallback);

    }



    protected override void OnSuccess() {

      if (null != onSuccessCallBack) {

        onSuccessCallBack();

      }

    }



    /// <summary>
    /// Reports Unknown when no error object was set. For MaxCountExceed, the thread's cached entry,
    /// found through BbsModel.GetThread, is deleted from BbsThreadData before the ID is reported. A
    /// missing DAO or entry skips only the deletion; the swallow callback still runs with the error
    /// ID.
    /// </summary>
    protected override void OnSwallow() {

      if (null != onSwallowCallBack) {

        if (null == this.ErrorObj) {

          onSwallowCallBack(SakashoErrorId.Unknown);

        } else {

          if (SakashoErrorId.MaxCountExceed == this.ErrorObj.ErrorId) {

            Dao.MutableDao.BbsThreadData bbsThreadData = TeldaRel.Transaction.Dao.GetInstance<Dao.MutableDao.BbsThreadData>();

            if (null != bbsThreadData) {

              BbsModel bbsModel = ModelFacade.Get<BbsModel>();

              BbsThreadDataEntry entry = bbsModel.GetThread(this.threadID);

              if (null != entry) {

                bbsThreadData.DeleteEntry(entry);

              }

            }

          }



          onSwallowCallBack(this.ErrorObj.ErrorId);

        }

      }

    }



    protected override void OnError() {

      if (null != onErrorCallBack) {

        onErrorCallBack();

      }

    }



    protected override void SetSakashoError(SakashoError error) {

      ErrorObj = new TransactionError(SakashoApiCode.CreateThreadComment, error);

    }



    /// <summary>
    /// Both updates touch only the local cache. The new comment is stored first, and then the
    /// thread's cached count is raised by one for this post.
    /// </summary>
    protected override void Deserialize(string json) {

      IDictionary dic = ParseSakashoResponseCommon(json);



      IList createdComments = MakeCommentsList(dic);



      BbsModel bbsModel = ModelFacade.Get<BbsModel>();



      bbsModel.CacheBbsCommentData(createdComments);

      bbsModel.IncrementCommentsCount(threadID);

    }



    /// <summary>
    /// Only comment_index comes from the response, parsed through ToString so 7 or "7" both give 7.
    /// Content, writer and thread IDs are the constructor's values, and written_at is the base
    /// class's ServerTimestamp.
    /// </summary>
    private IList MakeCommentsList(IDictionary dic) {

      List<Dictionary<string, object>> commentlist = new List<Dictionary<string, object>>();

      Dictionary<string, object> comment = new Dictionary<string, object>();



      comment.Add("comment_index", int.Parse(dic["comment_index"].ToString()));

      comment.Add("content", this.commentInfo.Content);

      comment.Add("comment_writer_id", this.writerID);

      comment.Add("written_at", this.ServerTimestamp);

      comment.Add("thread_id", this.threadID);

      comment.Add("thread_owner_id", this.threadOwnerID);



      commentlist.Add(comment);



      return commentlist;

    }

  }

}
