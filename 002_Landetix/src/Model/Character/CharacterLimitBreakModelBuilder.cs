/*
 * Finds the limit-break master entries whose from-character ID matches the given character and
 * wraps the first one in a CharacterLimitBreakModel. When there are none it wraps null instead,
 * and the model then reports IsEnabled false and adds no stats.
 */
using System.Collections.Generic;
using Landetix.Dao;
using Landetix.Dao.MasterData;
using Landetix.Model.Curve;

namespace Landetix.Model.Character
{
    public class CharacterLimitBreakModelBuilder
    {
        public CharacterLimitBreakModelBuilder()
        {
        }

        public CharacterLimitBreakModel BuildByCharacterMaster(CharacterMasterEntry entry, CurveBase curve)
        {
            LimitBreakMaster dao = DaoFacade.GetDao<LimitBreakMaster>();
            List<LimitBreakMasterEntry> entries = dao.FindByFromCharacterID(entry.ID);

            if (entries == null || entries.Count == 0)
            {
                return new CharacterLimitBreakModel(null, curve, entry);
            }

            // When several entries match, only the first one in the returned list is used.
            return new CharacterLimitBreakModel(entries[0], curve, entry);
        }
    }
}
