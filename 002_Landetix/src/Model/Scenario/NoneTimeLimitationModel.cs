/*
 * Model built for a null or unrecognised schedule entry. It reports no time limitation, always
 * counts as inside, and has zero remaining and no next opening. One such model makes the whole
 * TimeLimitationSetModel report no limitation.
 */
using System;

namespace Landetix.Model.Scenario
{
    public class NoneTimeLimitationModel : AbstractTimeLimitationModel
    {
        public NoneTimeLimitationModel()
        {
        }

        public override Boolean HasTimeLimitation()
        {
            return false;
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
