/*
 * Log handler that forwards every message to CrittercismAndroid. For LogType.Exception only, it
 * also builds a TransactionJob around an Unknown TransactionError with ReturnToTitleType.Default
 * and runs it through JobManager with the TxnCommReturnToTitleOnly handler; other log types are
 * only forwarded.
 */
using Landetix.GameComponent.Login;
using TeldaRel;
using TeldaRel.Transaction;
using System;

namespace Landetix.GameComponent.Common
{
    /// <summary>
    /// 回復不能な例外が送出された際の例外管理クラス。
    /// </summary>
	public class ExceptionManager : Singleton<ExceptionManager>
	{
        public static void HandleException(string logString, string stackTrace, UnityEngine.LogType type)
        {
            CrittercismAndroid.CallOnDebugLogCallbackHandler(logString, stackTrace, type);

            //回復不能な例外が送出された場合
            if (type == UnityEngine.LogType.Exception)
            {
                //Titleに戻す
                var job = new TransactionJob(
                      new ErrorTransactionObject(
                          new TransactionError(
                              TransactionError.ErrorType.Unknown,
                              "UnKnown",
                              ReturnToTitleType.Default)),
                      "HandleException",
                      HandlerInitializer.TxnCommReturnToTitleOnly,
                      null);

                // A new job is built and run for every exception message, including repeats.
                JobManager.Run(job);
            }
        }
	}
}
