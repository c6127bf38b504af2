/*
 * Builds a TimeLimitationSetModel for a scenario from the ScenarioScheduleMaster held by
 * HeapManager. Entries are filtered by scenario ID and by a schedule target chosen from the
 * entrance resource. Each matching entry becomes one model, picked by its Type. BuildByScenarioID
 * assumes Stamina, so it reads the Normal schedules.
 */
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.WarField;
using System;
using System.Collections.Generic;

namespace Landetix.Model.Scenario
{
    public class TimeLimitationSetModelBuilder
    {
        public TimeLimitationSetModelBuilder()
        {
        }

        public TimeLimitationSetModel BuildByScenarioID(UInt32 scenarioID)
        {
            return BuildByScenarioIDAndWarFieldEntranceResource(scenarioID, WarFieldEntranceResource.Stamina);
        }
 
        public TimeLimitationSetModel BuildByScenarioIDAndWarFieldEntranceResource(UInt32 scenarioID, WarFieldEntranceResource warFieldEntranceResource)
        {
            HashSet<AbstractTimeLimitationModel> timeLimitationMasters = new HashSet<AbstractTimeLimitationModel>();
            ScenarioScheduleMaster scenarioScheduleMaster = (ScenarioScheduleMaster)TeldaRel.Transaction.HeapManager.Get(typeof(ScenarioScheduleMaster).ToString());
            // War field ticket entry reads the WarFieldTicket schedules; every other resource
            // reads the Normal schedules.
            ScheduleTarget target = warFieldEntranceResource == WarFieldEntranceResource.WarFieldTicket ? ScheduleTarget.WarFieldTicket : ScheduleTarget.Normal;
            // When no entries match, the set is empty, and TimeLimitationSetModel treats an empty
            // set as having no limitation and so as always open.
            List<ScenarioScheduleMasterEntry> masters = scenarioScheduleMaster.FindByScenarioIDAndScheduleTarget(scenarioID, target);
            masters.ForEach(master =>
            {
                AbstractTimeLimitationModel model = CreateTimeLimitationModel(master);
                timeLimitationMasters.Add(model);
            });

            return new TimeLimitationSetModel(timeLimitationMasters);
        }

        /// <summary>
        /// Maps one schedule entry to its model. A null entry gives NoneTimeLimitationModel.
        /// </summary>
        private AbstractTimeLimitationModel CreateTimeLimitationModel(ScenarioScheduleMasterEntry scenarioScheduleMaster)
        {
            AbstractTimeLimitationModel model = null;
            if (scenarioScheduleMaster == null)
            {
                model = new NoneTimeLimitationModel();
                return model;
            }

            // Both day-of-week types share one class and differ only by the time span flag. Any
            // unlisted Type falls to NoneTimeLimitationModel, which makes the whole set report no
            // limitation.
            switch (scenarioScheduleMaster.Type)
            {
                case TimeLimitationType.DayOfWeek:
                    model = new DayOfWeekLimitationModel(scenarioScheduleMaster);
                    break;
                case TimeLimitationType.DayOfWeekWithTimeSpan:
                    model = new DayOfWeekLimitationModel(scenarioScheduleMaster, true);
                    break;
                case TimeLimitationType.TimeSpan:
                    model = new TimeSpanLimitationModel(scenarioScheduleMaster);
                    break;
                // Each event-based model looks up its own event schedule in its constructor, so
                // building the set reads those masters as well.
                case TimeLimitationType.NPCEvent:
                    model = new NPCEventTimeLimitationModel(scenarioScheduleMaster);
                    break;
                case TimeLimitationType.PvpEvent:
					model = new PvpEventTimeLimitationModel(scenarioScheduleMaster);
					break;
                case TimeLimitationType.RankMatchEvent:
                    model = new RankMatchEventTimeLimitationModel(scenarioScheduleMaster);
                    break;
                // This model always counts as open but still counts as a limitation, so the set
                // keeps HasTimeLimitation true, and this model alone makes IsInTimeLimitation
                // pass.
                case TimeLimitationType.NoLimitation:
                    model = new NoTimeLimitationModel();
                    break;
                default:
                    model = new NoneTimeLimitationModel();
                    break;
            }

            return model;
        }
    }
}
