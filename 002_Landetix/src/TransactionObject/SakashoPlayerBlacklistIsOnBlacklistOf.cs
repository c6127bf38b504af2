/*
 * Sends a blacklist query for one player ID and hands the server's yes/no answer to the caller.
 * The constructor stores the ID and three optional callbacks. SendSakashoRequest passes the ID
 * along with the base class's success and error handlers. Deserialize reads the "blacklisted" flag
 * from the common response and passes it to the deserialize callback. OnSuccess and OnError each
 * invoke their matching callback when one was supplied.
 */
using System;
using System.Collections;
using TeldaRel.Transaction;
using Landetix.Model;
using Landetix.Model.Bbs;
using Landetix.Model.Gacha;

namespace Landetix.TransactionObject
{
    /// <summary>
    /// 他プレイヤーのブラックリストに入っているかどうか確認
    /// </summary>
    public class SakashoPlayerBlacklistIsOnBlacklistOf : SakashoTransactionObject
    {
        int playerID = 0;
        /// <summary>
        /// Each callback field starts as an empty delegate, but the constructor assigns its
        /// arguments directly, so any field may hold null afterwards; each call site checks for
        /// null before invoking.
        /// </summary>
        System.Action onSuccessCallBack = delegate { };
        System.Action onErrorCallBack = delegate { };
        System.Action<bool> onDeserializeCallBack = delegate { };
            
        public SakashoPlayerBlacklistIsOnBlacklistOf(int playerID, Action onSuccessCallBack = null, Action onErrorCallBack = null, Action<bool> onDeserializeCallBack = null)
        {
            this.playerID = playerID;
            this.onSuccessCallBack = onSuccessCallBack;
            this.onErrorCallBack = onErrorCallBack;
            this.onDeserializeCallBack = onDeserializeCallBack;
        }

        protected override void SendSakashoRequest()
        {
            SakashoPlayerBlacklist.IsOnBlacklistOf(this.playerID, SakashoSuccessCallback, SakashoErrorCallback);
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
            ErrorObj = new TransactionError(SakashoApiCode.SAKASHO_PLAYER_BLACK_LIST_IS_ON_BLACKLIST_OF, error);
        }

        protected override void Deserialize(string json)
        {
            IDictionary resultJson = ParseSakashoResponseCommon(json);

            // bool.Parse on the value's ToString accepts a JSON boolean (which prints as True or
            // False) or the text true or false in any case; a missing key or any other text makes
            // this throw.
            bool blacklisted = bool.Parse(resultJson["blacklisted"].ToString());
            if (this.onDeserializeCallBack != null)
            {
                this.onDeserializeCallBack(blacklisted);
            }
        }      
    }
}
