using System;
using UnityEngine;

namespace TeldaRel.HadoopLog
{
    /// <summary>
    /// Sends analytics records to the server through the Sakasho SDK. A record the server refuses
    /// is reported to the log and dropped: analytics never stop the game.
    /// </summary>
    public static class Sender
    {
        public static void Send(IHadoopLog log)
        {
            Send(log, null);
        }

        /// <summary> Sends the record; onDone is called once the server has answered. </summary>
        public static void Send(IHadoopLog log, Action onDone)
        {
            SakashoLog.SendLog(log.SakashoLogLabel, log.LogEntry,
                json =>
                {
                    if (onDone != null)
                    {
                        onDone();
                    }
                },
                error =>
                {
                    Debug.LogWarning("HadoopLog " + log.SakashoLogLabel + " was not sent: " + error);
                    if (onDone != null)
                    {
                        onDone();
                    }
                });
        }
    }
}
