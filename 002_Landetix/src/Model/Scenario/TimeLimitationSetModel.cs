/*
 * Combines the schedule models of one scenario. The scenario is open when any model is open.
 * HasTimeLimitation gates IsInTimeLimitation, so a set without a limitation counts as open at any
 * time. GetRemaining walks forward from the given time, at each step taking the longest remaining
 * time among the models open at that moment and adding it up. GetNextOpeningRemaining takes the
 * shortest next-opening time among the models that are currently closed.
 */
using System;
using System.Collections.Generic;

namespace Landetix.Model.Scenario
{
    public class TimeLimitationSetModel
    {
        private HashSet<AbstractTimeLimitationModel> models;

        public TimeLimitationSetModel(HashSet<AbstractTimeLimitationModel> models)
        {
            this.models = models;
        }

        /// <summary>
        /// Returns false for an empty set or for a set where any model reports no limitation, such
        /// as NoneTimeLimitationModel. It returns true only when every model reports one.
        /// </summary>
        public Boolean HasTimeLimitation()
        {
            if (models.Count == 0)
            {
                return false;
            }

            foreach (var model in models)
            {
                if (!model.HasTimeLimitation())
                {
                    return false;
                }
            }
            return true;
        }

        public Boolean IsInTimeLimitation(Int64 unixTime)
        {
            // Without a limitation the scenario counts as open regardless of the time.
            if (!HasTimeLimitation())
            {
                return true;
            }

            foreach (var model in models)
            {
                if (model.IsInTimeLimitation(unixTime))
                {
                    return true;
                }
            }
            return false;
        }

        public TimeSpan GetRemaining(Int64 unixTime)
        {
            return GetRemaining(unixTime, new TimeSpan(0, 0, 0));
        }

        public TimeSpan? GetNextOpeningRemaining(Int64 unixTime)
        {
            return GetShortestNextOpeningRemining(unixTime);
        }

        /// <summary>
        /// Chains open windows by recursing from the end of the longest one. Example: A is open
        /// until t+100, and B is open from t+50 until t+300. At t the longest is 100. At t+100 B
        /// has 200 left. At t+300 nothing is open, which yields a total of 300. The recursion stops
        /// when the longest remaining is zero.
        /// </summary>
        private TimeSpan GetRemaining(Int64 targetUnixTime, TimeSpan currentRemaining)
        {
            TimeSpan ts = GetLongestRemaining(targetUnixTime);
            if (ts.TotalSeconds == 0)
            {
                return currentRemaining;
            }

            return GetRemaining(targetUnixTime + (Int64)ts.TotalSeconds, currentRemaining + ts);
        }

        /// <summary>
        /// Returns the largest GetRemaining among the models open at unixTime, or zero when none is
        /// open.
        /// </summary>
        private TimeSpan GetLongestRemaining(Int64 unixTime)
        {
            HashSet<AbstractTimeLimitationModel> targetModels = GetIsInTimeLimitationModels(unixTime);
            if (targetModels == null || targetModels.Count == 0)
            {
                return new TimeSpan(0, 0, 0);
            }

            TimeSpan longestRemaining = new TimeSpan(0, 0, 0);
            foreach (var model in targetModels)
            {
                TimeSpan remaining = model.GetRemaining(unixTime);
                if (longestRemaining < remaining) {
                    longestRemaining = remaining;
                }
            }
            return longestRemaining;
        }

        /// <summary>
        /// Returns zero rather than null when no model is closed. It returns null when every closed
        /// model gives no next opening.
        /// </summary>
        private TimeSpan? GetShortestNextOpeningRemining(Int64 unixTime)
        {
            HashSet<AbstractTimeLimitationModel> targetModels = GetOutofTimeLimitationModels(unixTime);
            if (targetModels == null || targetModels.Count == 0)
            {
                return new TimeSpan(0, 0, 0);
            }

            TimeSpan? shortestRemaining = null;
            foreach (var model in targetModels)
            {
                TimeSpan? remaining = model.GetNextOpeningRemaining(unixTime);
                if (!remaining.HasValue) {
                    continue;
                }
                if (shortestRemaining.HasValue) {
                    // The value is replaced only when the new value is strictly smaller, so on a
                    // tie the first value met in the set's iteration order is kept.
                    if (!(shortestRemaining.HasValue && remaining.HasValue && shortestRemaining.Value > remaining.Value)) {
                        continue;
                    }
                }

                shortestRemaining = remaining;
            }
            return shortestRemaining;
        }

        /// <summary>
        /// Returns null for an empty set, which is why callers check for both null and empty.
        /// </summary>
        private HashSet<AbstractTimeLimitationModel> GetIsInTimeLimitationModels(Int64 unixTime)
        {
            if (models.Count == 0)
            {
                return null;
            }

            HashSet<AbstractTimeLimitationModel> isInTimeModels = new HashSet<AbstractTimeLimitationModel>();
            foreach (var model in models)
            {
                if (model.IsInTimeLimitation(unixTime))
                {
                    isInTimeModels.Add(model);
                }
            }
            return isInTimeModels;
        }

        /// <summary>
        /// Keeps the models for which IsInTimeLimitation is false.
        /// </summary>
        private HashSet<AbstractTimeLimitationModel> GetOutofTimeLimitationModels(Int64 unixTime)
        {
            if (models.Count == 0)
            {
                return null;
            }

            HashSet<AbstractTimeLimitationModel> isInTimeModels = new HashSet<AbstractTimeLimitationModel>();
            foreach (var model in models)
            {
                if (!model.IsInTimeLimitation(unixTime))
                {
                    isInTimeModels.Add(model);
                }
            }
            return isInTimeModels;
        }
    }
}
