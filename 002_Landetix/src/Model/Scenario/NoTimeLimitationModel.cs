/*
 * Model built for NoLimitation schedule entries. It reports a time limitation, yet it always
 * counts as inside it, with zero remaining time and no next opening.
 */
using System;

namespace Landetix.Model.Scenario
{
    public class NoTimeLimitationModel : AbstractTimeLimitationModel
    {
        public NoTimeLimitationModel()
        {
        }

        public override Boolean HasTimeLimitation()
        {
            return true;
        }

        public override Boolean IsInTimeLimitation(Int64 unixTime = 0)
        {
            return true;
        }

        public override TimeSpan GetRemaining(Int64 unixTime = 0)
        {
            return new TimeSpan(0, 0, 0);
        }

        public override TimeSpan? GetNextOpeningRemaining(Int64 unixTime)
        {
            return null;
        }
    }
}
