/*
 * Checks a player's main-unit record before rank-match use. The record needs at least one
 * character, every slot key from 1 to 5, every character ID present in the character master, and
 * luck no higher than that character's LuckMax. The first failing character logs a warning and
 * ends the check with false.
 */
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;

namespace Landetix.Model.RankMatch
{
    public class UserMainUnitDataValidator
    {
        private CharacterMaster characterMaster;

        public UserMainUnitDataValidator()
        {
            // Fetched once per validator instance and reused for each Validate call.
            characterMaster = TeldaRel.Transaction.Dao.GetInstance<CharacterMaster>();
        }


        public bool Validate(UserMainUnitDataEntry userMainUnitData)
        {
            // A null or empty character map is rejected without a warning.
            if (userMainUnitData.Characters == null ||
                userMainUnitData.Characters.Count == 0)
            {
                return false;
            }

            foreach (var kvpair in userMainUnitData.Characters)
            {
                byte slot = kvpair.Key;
                MinimalCharacterData charaData = kvpair.Value;

                // Bounds are inclusive: slots 1 and 5 pass, while 0 and 6 fail.
                if (slot < 1 ||
                    slot > 5)

                {
                    global::Debug.LogWarning(
                        string.Format("Found invalid SlotID:{0} in the searched UserMainUnitData.", slot));
                    return false;
                }

                // The master is keyed by the string form of the character ID. A missing entry, or
                // one that is not a CharacterMasterEntry, becomes null through the as-cast.
                var charaMaster = characterMaster.GetEntry(charaData.CharacterID.ToString()) as CharacterMasterEntry;

                if (charaMaster == null)
                {
                    global::Debug.LogWarning(
                        string.Format("Found invalid CharacterID:{0} in the searched UserMainUnitData.", charaData.CharacterID));
                    return false;
                }

                // Luck equal to LuckMax passes; only a greater value fails.
                if (charaData.CharacterLuck > charaMaster.LuckMax)
                {
                    global::Debug.LogWarning(
                        string.Format(
                            "Found invalid Character in the searched UserMainUnitData! "
                                + "CharacterLuck:{0} is more the LuckMax:{1}. MinimaclCharacterData:{2}",
                            charaData.CharacterLuck, charaMaster.LuckMax, charaData
                        )
                    );
                    return false;
                }
            }

            return true;
        }
    }
}
