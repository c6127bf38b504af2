namespace TeldaRel.Transaction
{
    /// <summary> Where a transaction stands. </summary>
    public enum TransactionStatus
    {
        /// <summary> Not sent yet. </summary>
        NONE,
        /// <summary> Sent; its answer is awaited. </summary>
        WAITING,
        /// <summary> Sent, and the server works on it (a purchase). </summary>
        WAITING_SERVER_RESPONSE,
        /// <summary> The answer came and is being read. </summary>
        DESERIALIZE,
        SUCCESS,
        /// <summary> The server answered with an error. </summary>
        ERROR,
        /// <summary> No usable answer came (timeout). </summary>
        FAILED,
    }
}
