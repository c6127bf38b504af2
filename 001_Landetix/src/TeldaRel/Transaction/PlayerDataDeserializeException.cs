/*
 * An exception whose message always gets a fixed label in front, and whose stack trace is taken
 * from the wrapped inner exception when there is one.
 */
using System;

namespace TeldaRel.Transaction
{
    public class PlayerDataDeserializeException : Exception
    {
        public PlayerDataDeserializeException()
        {

        }

        public PlayerDataDeserializeException(string message)
            : base(message)
        {

        }

        public PlayerDataDeserializeException(string message, Exception inner)
            : base(message, inner)
        {

        }

        public override string Message
        {
            get
            {
                return "PlayerDataDeserializeException: " + base.Message;
            }
        }

        public override string StackTrace
        {
            get
            {
                // With an inner exception, only the inner throw site is reported and this
                // exception's own trace is hidden.
                return (InnerException != null) ? InnerException.StackTrace : base.StackTrace;
            }
        }
    }
}
