using System.Collections.Generic;
using UnityEngine;

namespace TeldaRel.Transaction
{
    /// <summary>
    /// One exchange with the server. TransactionManager sends it and waits for its status to settle
    /// (SUCCESS, ERROR or FAILED, checking JudgeTimeout on the way), handles a failure (retry,
    /// swallow or give up) and then calls OnSuccess, OnSwallow or OnError and the callback. It is
    /// done (as an IWaitObject) only after all that.
    /// </summary>
    public abstract class TransactionObject : ITransactionRequest
    {
        /// <summary> Called with this request when it has ended. </summary>
        protected TransactionCallback aas;

        /// <summary> The Daos the answer brought. </summary>
        protected List<Dao> daoList = new List<Dao>();

        protected TransactionObject()
        {
            this.TransactionStartProcessTime = Time.time;
        }

        public TransactionStatus Status { get; protected set; }

        public TransactionError ErrorObj { get; protected set; }

        /// <summary> Whether it ended refused and the refusal was swallowed (OnSwallow). </summary>
        internal bool IsSwallowed { get; private set; }

        public bool IsDone { get; private set; }

        public bool IsSuccess
        {
            get { return this.IsDone && this.Status == TransactionStatus.SUCCESS; }
        }

        public Dao[] DaoArray
        {
            get { return this.daoList.ToArray(); }
        }

        public string AssetVersion { get; protected set; }

        public string MasterVersion { get; protected set; }

        /// <summary> The server's time in the answer (Unix seconds). </summary>
        public long ServerTimestamp { get; protected set; }

        /// <summary> False: the communication hooks are not called for this transaction. </summary>
        internal bool ShowsIndicator { get; set; } = true;

        /// <summary> Game time (Time.time) when the transaction was made. </summary>
        protected float TransactionStartProcessTime { get; private set; }

        /// <summary> Real time (Time.realtimeSinceStartup) when it was last sent. </summary>
        protected float StartTime { get; private set; }

        /// <summary> Sends the request; the answer sets Status. </summary>
        public void Send()
        {
            this.ErrorObj = null;
            this.daoList.Clear();
            this.Status = TransactionStatus.WAITING;
            this.StartTime = Time.realtimeSinceStartup;
            this.SendRequest();
        }

        protected abstract void SendRequest();

        /// <summary>
        /// Called each frame while the answer is awaited: past TransactionSetting.Timeout the
        /// transaction has FAILED.
        /// </summary>
        public virtual void JudgeTimeout()
        {
            if ((this.Status == TransactionStatus.WAITING || this.Status == TransactionStatus.WAITING_SERVER_RESPONSE)
                && Time.realtimeSinceStartup - this.StartTime >= TransactionSetting.Timeout)
            {
                this.ErrorObj = new TransactionError(TransactionError.ErrorType.TIMEOUT, "Timeout", ReturnToTitleType.WITH_RETRY, ErrorHandleStrategy.RETRY_AND_RETURN_TO_TITLE);
                this.Status = TransactionStatus.FAILED;
            }
        }

        /// <summary> Whether its sending may first queue another transaction and wait for it. </summary>
        protected internal virtual bool SendsOthersFirst
        {
            get { return false; }
        }

        internal bool IsSettled
        {
            get
            {
                return this.Status == TransactionStatus.SUCCESS || this.Status == TransactionStatus.ERROR || this.Status == TransactionStatus.FAILED;
            }
        }

        protected virtual void OnSuccess()
        {
        }

        protected virtual void OnError()
        {
        }

        protected virtual void OnSwallow()
        {
        }

        internal void Finish(bool swallowed)
        {
            if (this.Status == TransactionStatus.SUCCESS)
            {
                this.OnSuccess();
            }
            else if (swallowed)
            {
                this.IsSwallowed = true;
                this.OnSwallow();
            }
            else
            {
                this.OnError();
            }
            this.IsDone = true;
            if (this.aas != null)
            {
                this.aas(this);
            }
        }
    }
}
