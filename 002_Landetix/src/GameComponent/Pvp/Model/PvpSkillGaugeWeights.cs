/*
 * Holds the skill gauge weight lists for the player and the opponent in a PvP battle. The lists
 * are either set directly from a listing's weight data or rebuilt from saved data lists, and
 * either overload replaces both lists.
 */
using Landetix.Dao.ImmutableDao;
using System.Collections.Generic;

namespace Landetix.GameComponent.Pvp.Model
{
    public class PvpSkillGaugeWeights : GameBehaviour, IPvpSkillGaugeWeights
    {
        public List<PvpListingDaoEntry.BattleGaugeWeightData> PlayerSkillGaugeWeights { get; private set; }
        public List<PvpListingDaoEntry.BattleGaugeWeightData> OpponentSkillGaugeWeights { get; private set; }

        public PvpSkillGaugeWeights () : base () {}

        /// <summary>
        /// The given lists are stored as they are, not copied, so later changes to them show
        /// through these properties.
        /// </summary>
        public void Initialize (List<PvpListingDaoEntry.BattleGaugeWeightData> playerSkillGaugeWeights, List<PvpListingDaoEntry.BattleGaugeWeightData> opponentSkillGaugeWeights)
        {
            PlayerSkillGaugeWeights = playerSkillGaugeWeights;
            OpponentSkillGaugeWeights = opponentSkillGaugeWeights;
        }

        /// <summary>
        /// A null save list yields an empty weight list rather than null.
        /// </summary>
        public void Initialize (List<object> playerSaveDataList, List<object> opponentSaveDataList)
        {
            PlayerSkillGaugeWeights = BuildSkillGaugeWeights (playerSaveDataList);
            OpponentSkillGaugeWeights = BuildSkillGaugeWeights (opponentSaveDataList);
        }

        private List<PvpListingDaoEntry.BattleGaugeWeightData> BuildSkillGaugeWeights (List<object> saveDataList)
        {
            var skillGaugeWeights = new List<PvpListingDaoEntry.BattleGaugeWeightData> ();
            if (saveDataList != null) {
                saveDataList.ForEach ((object saveData) => {
                    // Each element is expected to be a Dictionary<string, object>; anything else
                    // reaches the constructor as null.
                    var saveDataDict = saveData as Dictionary<string, object>;
                    var skillGaugeWeight = new PvpListingDaoEntry.BattleGaugeWeightData (saveDataDict);
                    skillGaugeWeights.Add (skillGaugeWeight);
                });
            }

            return skillGaugeWeights;
        }
    }
}
