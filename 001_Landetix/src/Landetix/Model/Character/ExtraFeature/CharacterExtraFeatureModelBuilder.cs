using Landetix.Dao;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character.ExtraFeature
{
    public class CharacterExtraFeatureModelBuilder
    {
        /// <summary>
        /// A character with no extra feature row gets a model with no features, which matches
        /// nothing.
        /// </summary>
        public CharacterExtraFeatureModel BuildByID(uint characterID)
        {
            CharacterExtraFeatureMaster dao = DaoFacade.GetDao<CharacterExtraFeatureMaster>();
            CharacterExtraFeatureMasterEntry entry = dao.FindByCharacterID(characterID);
            if (entry == null)
            {
                return new CharacterExtraFeatureModel(0, characterID, null, null, null, null, null, null, null, null);
            }
            return new CharacterExtraFeatureModel(entry.ID, entry.CharacterID, entry.GenderList, entry.CharacterKillerTypeList,
                entry.CharacterHairTypeList, entry.RoleTypeList, entry.BattleFieldTypeList, entry.BattledPlaceTypeList,
                entry.EraTypeList, entry.ExtraFeatureList);
        }
    }
}
