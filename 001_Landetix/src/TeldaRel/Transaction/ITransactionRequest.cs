namespace TeldaRel.Transaction
{
    /// <summary>
    /// A transaction as its caller sees it: wait for it, then read its result and the Daos it brought.
    /// </summary>
    public interface ITransactionRequest : IWaitObject
    {
        TransactionStatus Status { get; }

        Dao[] DaoArray { get; }
    }

    /// <summary> Called when a transaction has ended, with its request. </summary>
    public delegate void TransactionCallback(ITransactionRequest request);
}
