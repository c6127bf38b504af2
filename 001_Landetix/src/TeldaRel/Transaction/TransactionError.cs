using System;

namespace TeldaRel.Transaction
{
    /// <summary>
    /// What went wrong in a transaction or job: its kind, the API that failed, the server's error
    /// code, and what the game should do about it (go back to the title, retry...).
    /// </summary>
    public partial class TransactionError
    {
        /// <summary> The kinds of error the game raises itself; the same names as TransactionErrorType. </summary>
        public enum ErrorType
        {
            Unknown = TransactionErrorType.Unknown,
            Sakasho = TransactionErrorType.Sakasho,
            Timeout = TransactionErrorType.Timeout,
            TIMEOUT = TransactionErrorType.TIMEOUT,
            InvalidTransaction = TransactionErrorType.InvalidTransaction,
            ClientError = TransactionErrorType.ClientError,
            ServerError = TransactionErrorType.ServerError,
            NotSupportedDevice = TransactionErrorType.NotSupportedDevice,
            HiddenCommand = TransactionErrorType.HiddenCommand,
            DeviceChanged = TransactionErrorType.DeviceChanged,
            IN_RESPONSE_HIDDEN_INFO = TransactionErrorType.IN_RESPONSE_HIDDEN_INFO,
            MASTER_VERSION_CHANGED = TransactionErrorType.MASTER_VERSION_CHANGED,
            ASSET_VERSION_CHANGED = TransactionErrorType.ASSET_VERSION_CHANGED,
        }

        /// <summary>
        /// Turns an error into the text shown to the player; the game sets it at start-up.
        /// </summary>
        public static Func<TransactionError, string> ConvertErrorMessage;

        public TransactionError(ErrorType errorType, string errorMessage)
            : this(errorType, errorMessage, ReturnToTitleType.Default)
        {
        }

        public TransactionError(ErrorType errorType, string errorMessage, ReturnToTitleType returnToTitleType)
            : this(errorType, errorMessage, returnToTitleType, ErrorHandleStrategy.Default)
        {
        }

        public TransactionError(ErrorType errorType, string errorMessage, ReturnToTitleType returnToTitleType, ErrorHandleStrategy errorHandleStrategy)
        {
            this.TransactionErrorType = (TransactionErrorType)errorType;
            this.ErrorMessage = errorMessage;
            this.ReturnToTitleType = returnToTitleType;
            this.ErrorHandleStrategy = errorHandleStrategy;
            this.ApiCode = SakashoApiCode.Unknown;
            this.ErrorCode = ((int)errorType).ToString();
        }

        /// <summary>
        /// An error that the game server answered with errorCode (its number, as text) for apiCode.
        /// </summary>
        public TransactionError(SakashoApiCode apiCode, string errorCode)
        {
            this.TransactionErrorType = TransactionErrorType.Sakasho;
            this.ApiCode = apiCode;
            this.ErrorCode = errorCode;
            this.ErrorMessage = apiCode + " failed: " + errorCode;
            this.ReturnToTitleType = ReturnToTitleType.Default;
            this.ErrorHandleStrategy = ErrorHandleStrategy.Default;
        }

        public TransactionErrorType TransactionErrorType { get; protected set; }

        public SakashoApiCode ApiCode { get; protected set; }

        /// <summary>
        /// True for a notice rather than a fault: the information a hidden command asks for, told
        /// to the player the way an error is.
        /// </summary>
        public bool IsInformation
        {
            get { return this.TransactionErrorType == TransactionErrorType.HiddenCommand || this.TransactionErrorType == TransactionErrorType.IN_RESPONSE_HIDDEN_INFO; }
        }

        /// <summary> The server's error code, its number as text; for the game's own errors, the number of their type. </summary>
        public string ErrorCode { get; protected set; }

        public string ErrorMessage { get; protected set; }

        /// <summary> The HTTP status the server answered with; 0 when no answer came. </summary>
        public int ResponseCode { get; protected set; }

        public ReturnToTitleType ReturnToTitleType { get; protected set; }

        public ErrorHandleStrategy ErrorHandleStrategy { get; protected set; }

        public override string ToString()
        {
            return string.Format("TransactionError({0}, {1}, {2}: {3})", this.TransactionErrorType, this.ApiCode, this.ErrorCode, this.ErrorMessage);
        }
    }
}
