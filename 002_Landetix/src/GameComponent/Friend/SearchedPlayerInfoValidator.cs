/*
 * Checks a searched player's data against master data. The favorite clan ID and character ID must
 * each exist as an entry, looked up by string form, and the inherited traits must pass
 * InheritedTraitsValidator.
 */
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Model;
using Landetix.Model.Character.Trait;
using Landetix.Model.Friend;

namespace Landetix.GameComponent.Friend
{
    public class SearchedPlayerInfoValidator
    {
        private ClanMaster clanMaster;
        private CharacterMaster characterMaster;
        private InheritedTraitsValidator inheritedTraitsValidator;

        public SearchedPlayerInfoValidator()
        {
            clanMaster = DaoFacade.GetDao<ClanMaster>();
            characterMaster = DaoFacade.GetDao<CharacterMaster>();
            inheritedTraitsValidator = new InheritedTraitsValidator();
        }

        /// <summary>
        /// Checks run in this order and stop at the first failure, which logs a warning naming the
        /// bad field and returns false. The result is true only when all three pass.
        /// </summary>
        public bool Validate(SearchedPlayerInfomation info)
        {
            if (clanMaster.GetEntry(info.FavoriteClanID.ToString()) == null)
            {
                Debug.LogWarning(string.Format("Found invalid FavoriteClanID:{0} in SearchedPlayerInfomation:{1}", info.FavoriteClanID, info));
                return false;
            }

            if (characterMaster.GetEntry(info.CharacterID.ToString()) == null)
            {
                Debug.LogWarning(string.Format("Found invalid CharacterID:{0} in SearchedPlayerInfomation:{1}", info.CharacterID, info));
                return false;
            }

            if (!inheritedTraitsValidator.Validate(info.InheritedTraits))
            {
                Debug.LogWarning(string.Format("Found invalid InheritedTraits in SearchdPlayerInformation:{0}.", info));
                return false;
            }

            return true;
        }
    }
}
