/*
 * Removes one player from the blacklist on the server and mirrors that removal in local state. The
 * request wraps the single ID in a one-element array for the removal call. Deserialize deletes the
 * matching local blacklist entry and lowers the board model's blacklist count by one. OnSuccess
 * and OnError invoke their optional callbacks.
 */
using System;
using TeldaRel.Transaction;
using Landetix.Dao.MutableDao;
using Landetix.Model;
using Landetix.Model.Bbs;
using Landetix.Model.Gacha;

namespace Landetix.TransactionObject
{
	using Dao = TeldaRel.Transaction.Dao;

    /// <summary>
    /// ブラックリストから解除
    /// </summary>
    public class SakashoPlayerBlacklistRemoveFromBlacklist : SakashoTransactionObject
    {
        int playerID = 0;
        System.Action onSuccessCallBack = delegate { };
        System.Action onErrorCallBack = delegate { };
            
        public SakashoPlayerBlacklistRemoveFromBlacklist(int playerID, Action onSuccessCallBack = null, Action onErrorCallBack = null)
        {
            this.playerID = playerID;
            this.onSuccessCallBack = onSuccessCallBack;
            this.onErrorCallBack = onErrorCallBack;
        }

        protected override void SendSakashoRequest()
        {            
            SakashoPlayerBlacklist.RemoveFromBlacklist(new int[] { playerID }, SakashoSuccessCallback, SakashoErrorCallback);
        }

        protected override void OnSuccess()
        {
            if (this.onSuccessCallBack != null)
            {
                this.onSuccessCallBack();
            }
        }

        protected override void OnError()
        {
            if (this.onErrorCallBack != null)
            {
                this.onErrorCallBack();
            }
        }

        protected override void SetSakashoError(SakashoError error)
        {
            ErrorObj = new TransactionError(SakashoApiCode.SAKASHO_PLAYER_BLACK_LIST_REMOVED, error);
        }

        protected override void Deserialize(string json)
        {
            // Local state changes only when the BlacklistData instance exists; when it is null,
            // neither the entry nor the count is touched.
            BlacklistData blacklist = Dao.GetInstance<BlacklistData>();
            if (blacklist != null)
            {
                blacklist.DeleteEntry(playerID);
                BbsModel bbsModel = ModelFacade.Get<BbsModel>();
                // The new count is derived from the current value instead of being recounted from
                // the DAO. For example, a count of 5 becomes 4.
                bbsModel.UpdateBlacklistCount(bbsModel.PlayerBlacklistCount - 1);
            }
        }
    }
}
