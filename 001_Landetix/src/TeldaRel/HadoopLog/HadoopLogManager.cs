using System.Collections.Generic;

namespace TeldaRel.HadoopLog
{
    /// <summary>
    /// Sends analytics records one at a time, in the order they were queued: the next goes out
    /// when the server has answered the last.
    /// </summary>
    public static class HadoopLogManager
    {
        private static readonly Queue<IHadoopLog> queue = new Queue<IHadoopLog>();

        private static bool sending;

        public static void Enqueue(IHadoopLog log)
        {
            queue.Enqueue(log);
            if (!sending)
            {
                SendNext();
            }
        }

        private static void SendNext()
        {
            sending = queue.Count > 0;
            if (sending)
            {
                Sender.Send(queue.Dequeue(), SendNext);
            }
        }
    }
}
