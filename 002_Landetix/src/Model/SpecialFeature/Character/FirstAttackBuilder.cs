/*
 * Turns a general special-feature entry of the first-attack kind into a FirstAttackModel by
 * loading the first-attack master row that shares its ID.
 */
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;

namespace Landetix.Model.SpecialFeature.Character
{
    /// <summary>
    /// Build FirstAttackModel from master
    /// </summary>
    public class FirstAttackBuilder : ISpecialFeatureBuilder
    {
        public ISpecialFeature BuildBySpecialFeatureMaster(SpecialFeatureMasterEntry specialFeatureMaster)
        {
            FirstAttackSpecialFeatureMaster dao = DaoFacade.GetDao<FirstAttackSpecialFeatureMaster>();

            FirstAttackSpecialFeatureMasterEntry firstAttackMaster = (FirstAttackSpecialFeatureMasterEntry)dao.GetEntry(specialFeatureMaster.ID.ToString());

            // A missing first-attack row throws, so no model is ever built without its probability
            // data.
            if (firstAttackMaster == null)
            {
                throw new System.Exception(string.Format("FirstAttackSpecialFeatureMaster id: {0} was not found!", specialFeatureMaster.ID) );
            }

            return new FirstAttackModel(specialFeatureMaster, firstAttackMaster);
        }
    }
}
