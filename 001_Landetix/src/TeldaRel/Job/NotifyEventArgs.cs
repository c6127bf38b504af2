using System;

namespace TeldaRel
{
    /// <summary>
    /// Event arguments that carry one value, the notice.
    /// </summary>
    public class NotifyEventArgs<T> : EventArgs
    {
        public NotifyEventArgs(T notice)
        {
            this.Notice = notice;
        }

        public T Notice { get; private set; }
    }
}
