/*
 * Checks a user data entry against master data: the favorite clan and the character must exist in
 * their masters, and the inherited traits must pass InheritedTraitsValidator. The checks run in
 * that order and stop at the first failure, which is logged as a warning with the offending value
 * before false is returned.
 */
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.User
{
    /// <summary>
    /// Factory that validates userdata.
    /// </summary>
    public class UserDataValidator
    {
        //Master dao
        private ClanMaster clanMaster;
        private CharacterMaster characterMaster;
        //validator
        private InheritedTraitsValidator inheritedTraitsValidator;

        /// <summary>
        /// The master DAOs and the traits validator are obtained once here and reused for every
        /// Validate call.
        /// </summary>
        public UserDataValidator()
        {
            //Get daos
            clanMaster = DaoFacade.GetDao<ClanMaster>();
            characterMaster = DaoFacade.GetDao<CharacterMaster>();
            //Initialize validator
            inheritedTraitsValidator = new InheritedTraitsValidator();
        }

        /// <summary>
        /// IDs are looked up by their string form, and a missing master entry counts as invalid.
        /// </summary>
        public bool Validate(UserDataEntry userData)
        {
            //Check FavoriteClanID
            if (clanMaster.GetEntry(userData.FavoriteClanID.ToString()) == null)
            {
                Debug.LogWarning(string.Format("Found invalid FavoriteClanID:{0} in UserDataEntry:{1}.", userData.FavoriteClanID, userData));
                return false;
            }
            //Check CharacterID
            if (characterMaster.GetEntry(userData.CharacterID.ToString()) == null)
            {
                Debug.LogWarning(string.Format("Found invalid CharacterID:{0} in UserDataEntry:{1}.", userData.CharacterID, userData));
                return false;
            }
            //Check InheritedTraits
            if (inheritedTraitsValidator.Validate(userData.InheritedTraits) == false)
            {
                Debug.LogWarning(string.Format("Found invalid InheritedTraits in UserDataEntry:{0}.", userData));
                return false;
            }
            return true;
        }
    }
}
