/*
 * Pairs an event's sender with its event arguments, both read-only.
 */
using System;

namespace UniRx
{
    public interface IEventPattern<TSender, TEventArgs>
    {
        TSender Sender { get; }
        TEventArgs EventArgs { get; }
    }
}
