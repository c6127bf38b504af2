/*
 * Creates schedule models whose master loads lazily: the lookup by current time runs only when the
 * model's Initialize calls GetMasterInitializer.
 */
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;

namespace Landetix.Model.Character.Enhancement
{
    public class CharacterEnhancementEfficiencyScheduleBuilder
    {
        public CharacterEnhancementEfficiencyScheduleBuilder ()
        {
        }

        public CharacterEnhancementEfficiencyScheduleModel BuildDefault()
        {   
            return new CharacterEnhancementEfficiencyScheduleModel(this.GetMasterInitializer);
        }

        public void GetMasterInitializer(CharacterEnhancementEfficiencyScheduleModel model){

            var currentTimestamp = DateUtil.UnixTime()/1000;
            var scheduleDao = TeldaRel.Transaction.Dao.GetInstance<CharacterEnhancementEfficiencyScheduleMaster>();
            var schedule = scheduleDao.FindByTimestamp(currentTimestamp);
            // Goes through the Master setter, so an entry with all weights zero throws, and a null
            // result leaves the model in fallback mode.
            model.Master = schedule;
        }

    }
}
