/*
 * Builds the special features attached to one character for one event. It looks up the
 * character-feature master rows for that pair and hands their SpecialFeatureID values to
 * SpecialFeatureBuilder, which resolves each one into a model.
 */
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;

namespace Landetix.Model.SpecialFeature.Character
{
    public class CharacterSpecialFeatureBuilder
    {
        private SpecialFeatureBuilder builder;
        private CharacterSpecialFeatureMaster characterSpecialFeatureDao;

        public CharacterSpecialFeatureBuilder()
        {
            this.builder = new SpecialFeatureBuilder();
            // The DAO is fetched once per builder instance and reused for every call.
            this.characterSpecialFeatureDao = DaoFacade.GetDao<CharacterSpecialFeatureMaster>();
        }

        /// <summary>
        /// Feature order follows the order of the returned master rows, and no matching rows gives
        /// an empty list. Any ID that SpecialFeatureBuilder cannot resolve throws from there.
        /// </summary>
        public IList<ISpecialFeature> BuildByCharacterIDAndEventID(int eventID, uint characterID)                                                                     
        {                                                                                                             
            IList<CharacterSpecialFeatureMasterEntry> characterSpecialFeatureMasterEntries = this.characterSpecialFeatureDao.FindByEventIDAndCharacterID(eventID, characterID);                                                            
            IList<uint> ids = new List<uint>();                                                                       
            foreach( CharacterSpecialFeatureMasterEntry entry in characterSpecialFeatureMasterEntries) {              
                ids.Add( entry.SpecialFeatureID );
            }                                                                                                         
            return builder.BuildByIds(ids);                                                                           
        }  
    }
}
