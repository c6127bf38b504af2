/*
 * Base for special-feature models; it keeps the general SpecialFeatureMasterEntry and serves ID,
 * TypeID and Name straight from it.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.SpecialFeature
{
    /// <summary>
    /// A common implementation of ISpecialFeature.
    /// </summary>
    public abstract class AbstractSpecialFeatureModelBase : ISpecialFeature
    {
        /// <summary>
        /// The entry is stored without a null check, and ID, TypeID and Name read it on every
        /// access, so callers must pass a non-null entry.
        /// </summary>
        protected AbstractSpecialFeatureModelBase(SpecialFeatureMasterEntry specialFeatureMaster)
        {
            SpecialFeatureMaster = specialFeatureMaster;
        }

        public SpecialFeatureMasterEntry SpecialFeatureMaster                        
        {                        
        	get;        
        	private set;        
        }        
		
		public uint ID                        
        {                        
        	get { return SpecialFeatureMaster.ID; }        
        }                
                
		public uint TypeID                        
        {                        
        	get { return SpecialFeatureMaster.TypeID; }        
        }        
        
		public string Name                        
        {                        
        	get { return SpecialFeatureMaster.Name; }        
        }                
    }
}
