/*
 * Builds a LevelMaxModel from the general entry alone; unlike first attack, this feature type
 * needs no extra master row.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.SpecialFeature.Character
{
    /// <summary>
    /// Build LevelMaxModel from master
    /// </summary>
    public class LevelMaxBuilder : ISpecialFeatureBuilder
    {
        public ISpecialFeature BuildBySpecialFeatureMaster(SpecialFeatureMasterEntry specialFeatureMaster)
        {
            return new LevelMaxModel(specialFeatureMaster);
        }
    }
}
