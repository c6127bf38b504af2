/*
 * Queries a time window against a given moment: whether it contains the moment, the window's start
 * and end, the time left until it starts, and the time remaining.
 */
using System;

namespace Landetix.GameComponent.Common
{
    public interface ITimeConstraint
    {
        bool Contains (DateTime time);

        DateTime GetStartTime (DateTime time);

        DateTime GetEndTime (DateTime time);

        TimeSpan GetTimeUntilStart (DateTime time);

        TimeSpan GetTimeRemaining (DateTime time);
    }
}
