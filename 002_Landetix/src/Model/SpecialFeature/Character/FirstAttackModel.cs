/*
 * Special-feature model that pairs the general feature entry, handled by the base class, with its
 * first-attack master row and exposes that row's Probability.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.SpecialFeature.Character
{
    /// <summary>
    /// Model that describe character has possibility of increasing attack level.
    /// </summary>
    public class FirstAttackModel : AbstractSpecialFeatureModelBase
    {
        /// <summary>
        /// FirstAttackBuilder constructs this model only after checking that the row is not null;
        /// Probability reads the row on every access.
        /// </summary>
        private FirstAttackSpecialFeatureMasterEntry firstAttackMaster;

        /// <summary>
        /// The general entry goes to the base class, which supplies ID, TypeID and Name from it.
        /// </summary>
        public FirstAttackModel(SpecialFeatureMasterEntry specialFeatureMaster, FirstAttackSpecialFeatureMasterEntry firstAttackMaster) : base(specialFeatureMaster)                                       
        {                                                                                                             
            this.firstAttackMaster = firstAttackMaster;                                                               
        }                                                                                                             
                                                                                                                      
        /// <summary>
        /// Returned exactly as stored in the master row, with no scaling or clamping here.
        /// </summary>
        public float Probability                                                                                      
        {                                                                                                             
            get                                                                                                       
            {                                                                                                         
                return firstAttackMaster.Probability;                                                                 
            }                                                                                                         
        }
    }
}
