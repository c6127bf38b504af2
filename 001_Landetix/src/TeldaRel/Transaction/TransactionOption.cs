namespace TeldaRel.Transaction
{
    /// <summary>
    /// What the begin and end of a communication are told: the transaction that talks to the server.
    /// </summary>
    public class TransactionOption
    {
        public TransactionOption(ITransactionRequest request)
        {
            this.Request = request;
        }

        public ITransactionRequest Request { get; private set; }
    }
}
