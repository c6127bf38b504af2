/*
 * Base for a scenario's time window: whether one exists, whether a Unix time lies inside it, and
 * the time until it closes or next opens. The constructors store nothing.
 */
using System;

using Landetix.Dao;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Scenario
{
    public abstract class AbstractTimeLimitationModel
    {
        public abstract bool HasTimeLimitation();
        public abstract bool IsInTimeLimitation(long unixTime);
        public abstract TimeSpan GetRemaining(long unixTime);
        public abstract TimeSpan? GetNextOpeningRemaining(long unixTime);

        public AbstractTimeLimitationModel(ScenarioScheduleMasterEntry master)
        {
        }

        public AbstractTimeLimitationModel()
        {
        }
    }
}
