using System;

namespace UniRx
{
    /// <summary>
    /// Internal, so only this assembly can implement it. HasError and Error reflect the OnError
    /// call, and the two rethrow methods override the default setting.
    /// </summary>
    interface ICustomYieldInstructionErrorHandler
    {
        /// <summary>
        /// Marked HasError is true when OnError was called.
        /// </summary>
        bool HasError { get; }

        /// <summary>
        /// Error value that passed onto OnError.
        /// </summary>
        Exception Error { get; }

        /// <summary>
        /// Get current status is ReThrowOnError.
        /// </summary>
        bool IsReThrowOnError { get; }


        /// <summary>
        /// Clear default ReThrowOnError setting(ReactivePropertySettings.DefaultRaiseErrorOnError).
        /// </summary>
        void ForceDisableRethrowOnError();

        /// <summary>
        /// Force enable throw Error(in onError) when disposing ObservableYieldInstruction.
        /// </summary>
        void ForceEnableRethrowOnError();
    }
}
