/*
 * Provides skill gauge weight lists from listing master data, kept apart for the player side and
 * the opponent side.
 */
using Landetix.Dao.ImmutableDao;
using System.Collections.Generic;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpSkillGaugeWeights
    {
        List<PvpListingDaoEntry.BattleGaugeWeightData> PlayerSkillGaugeWeights { get; }
        List<PvpListingDaoEntry.BattleGaugeWeightData> OpponentSkillGaugeWeights { get; }
    }
}
