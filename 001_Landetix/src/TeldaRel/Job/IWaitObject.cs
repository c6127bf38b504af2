namespace TeldaRel
{
    /// <summary>
    /// Something that finishes later: wait until IsDone, then read IsSuccess, or ErrorObj on failure.
    /// </summary>
    public interface IWaitObject
    {
        bool IsDone { get; }

        bool IsSuccess { get; }

        TeldaRel.Transaction.TransactionError ErrorObj { get; }
    }
}
