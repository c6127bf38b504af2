using System;
using System.Collections;
using UnityEngine;

namespace TeldaRel.Transaction
{
    /// <summary>
    /// A transaction through the Sakasho SDK: SendSakashoRequest calls the SDK with
    /// SakashoSuccessCallback and SakashoErrorCallback; the success reads the answer (Deserialize),
    /// the error is recorded by SetSakashoError.
    /// </summary>
    public abstract class SakashoTransactionObject : TransactionObject
    {
        /// <summary>
        /// Reads a JSON text into Hashtables and ArrayLists, off the main thread.
        /// </summary>
        public class AsyncJsonParser : IAsyncProcess
        {
            private readonly string json;

            public AsyncJsonParser(string json)
            {
                this.json = json;
            }

            public object ResudltDict { get; private set; }

            public void Process()
            {
                this.ResudltDict = global::Sakasho.JSON.MiniJSON.jsonDecode(this.json);
            }
        }

        protected sealed override void SendRequest()
        {
            this.SendSakashoRequest();
        }

        protected abstract void SendSakashoRequest();

        /// <summary> Reads the answer; the base reads the fields every answer carries. </summary>
        protected virtual void Deserialize(string json)
        {
            this.ParseSakashoResponseCommon(json);
        }

        protected virtual void SetSakashoError(SakashoError error)
        {
            this.ErrorObj = new TransactionError(SakashoApiCode.Unknown, error);
        }

        protected virtual void SakashoSuccessCallback(string json)
        {
            if (this.Status != TransactionStatus.WAITING && this.Status != TransactionStatus.WAITING_SERVER_RESPONSE)
            {
                Debug.LogWarning("Trying to call SakashoCallback at Invalid status : " + this.Status);
                return;
            }
            this.Status = TransactionStatus.DESERIALIZE;
            try
            {
                this.Deserialize(json);
                this.Status = TransactionStatus.SUCCESS;
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                this.ErrorObj = new TransactionError(TransactionError.ErrorType.InvalidTransaction, exception.Message);
                this.Status = TransactionStatus.ERROR;
            }
        }

        protected virtual void SakashoErrorCallback(SakashoError error)
        {
            if (this.Status != TransactionStatus.WAITING && this.Status != TransactionStatus.WAITING_SERVER_RESPONSE)
            {
                Debug.LogWarning("Trying to call SakashoCallback at Invalid status : " + this.Status);
                return;
            }
            this.SetSakashoError(error);
            this.Status = TransactionStatus.ERROR;
        }

        /// <summary>
        /// Decodes the answer and takes the fields every answer carries: the asset and master
        /// revisions and the server's time, which sets ServerTime.
        /// </summary>
        protected IDictionary ParseSakashoResponseCommon(string json)
        {
            var dict = global::Sakasho.JSON.MiniJSON.jsonDecode(json) as IDictionary;
            if (dict == null)
            {
                throw new PlayerDataDeserializeException("The answer is not a JSON object: " + json);
            }
            if (dict["SAKASHO_CURRENT_ASSET_REVISION"] != null)
            {
                this.AssetVersion = dict["SAKASHO_CURRENT_ASSET_REVISION"].ToString();
            }
            if (dict["SAKASHO_CURRENT_MASTER_REVISION"] != null)
            {
                this.MasterVersion = dict["SAKASHO_CURRENT_MASTER_REVISION"].ToString();
            }
            if (dict["SAKASHO_CURRENT_DATE_TIME"] != null)
            {
                this.ServerTimestamp = long.Parse(dict["SAKASHO_CURRENT_DATE_TIME"].ToString());
                ServerTime.Timestamp = this.ServerTimestamp;
            }
            return dict;
        }
    }
}
