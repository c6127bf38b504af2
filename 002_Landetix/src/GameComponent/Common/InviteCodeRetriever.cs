/*
 * Fetches the player's invite code asynchronously. GetInviteCode clears the fields and queues a
 * SakashoGetInviteCode transaction. Its callback fills in the code and used count and sets
 * HasRetrievedInviteCode, which callers check before reading the values.
 */
using Landetix.Model;
using Landetix.TransactionObject;
using TeldaRel;
using TeldaRel.Transaction;

namespace Landetix.GameComponent.Common
{
    public class InviteCodeRetriever : IInviteCodeRetriever
    {
        public InviteCodeRetriever()
        {
            this.InviteCode = null;
            // -1 marks a used count that has not been received yet.
            this.InviteCodeUsedCount = -1;
            this.HasRetrievedInviteCode = false;
        }

        public string InviteCode { get; private set; }

        public int InviteCodeUsedCount { get; private set; }

        public bool HasRetrievedInviteCode { get; private set; }

        public void GetInviteCode()
        {
            this.InviteCode = null;
            this.InviteCodeUsedCount = -1;
            this.HasRetrievedInviteCode = false;

            var transaction = new SakashoGetInviteCode(new SakashoGetInviteCodeCallback(this.GetInviteCodeCallback));
            TransactionManager.EnqueueAndExec(transaction);
        }


        /// <summary>
        /// maxInviteCount is not stored.
        /// </summary>
        private void GetInviteCodeCallback(string inviteCode, int usedCount, int maxInviteCount)
        {
            this.InviteCode = inviteCode;
            this.InviteCodeUsedCount = usedCount;
            this.HasRetrievedInviteCode = true;
        }
    }
}
