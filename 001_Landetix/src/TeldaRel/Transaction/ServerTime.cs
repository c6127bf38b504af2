using System;

namespace TeldaRel.Transaction
{
    /// <summary>
    /// The server's clock, in seconds: set from each answer that carries it, and moved on by the
    /// real time that passed since.
    /// </summary>
    public static class ServerTime
    {
        private static long timestamp;

        private static float setAt;

        /// <summary> Called when the game comes back after too long away for its server time to hold. </summary>
        public static Action OnResumeTimeout;

        /// <summary> The server's time now (Unix seconds); 0 until an answer has set it. </summary>
        public static long Timestamp
        {
            get
            {
                if (timestamp == 0)
                {
                    return 0;
                }
                return timestamp + (long)(UnityEngine.Time.realtimeSinceStartup - setAt);
            }
            set
            {
                timestamp = value;
                setAt = UnityEngine.Time.realtimeSinceStartup;
            }
        }
    }
}
