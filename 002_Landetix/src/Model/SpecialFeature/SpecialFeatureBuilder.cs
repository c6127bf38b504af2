/*
 * Turns special-feature IDs into feature models. Each ID is looked up in the general
 * special-feature master, and the entry's TypeID picks the builder class that creates the concrete
 * model.
 */
using System;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Exceptions;
using Landetix.Model.SpecialFeature.Character;

namespace Landetix.Model.SpecialFeature
{
    public class SpecialFeatureBuilder
    {
        /// <summary>
        /// TypeID 1 maps to LevelMaxBuilder and TypeID 2 to FirstAttackBuilder. A new feature type
        /// needs a pair here, and its builder needs a public parameterless constructor for
        /// Activator.CreateInstance.
        /// </summary>
        private static readonly IDictionary<uint, Type> typeIDBuilderMap = new Dictionary<uint, Type>()
        {
            {
                1u,
                typeof(LevelMaxBuilder)
            }, {
                2u,
                typeof(FirstAttackBuilder)
            }
        };

        public IList<ISpecialFeature> BuildByIds(IList<uint> ids)
        {
            SpecialFeatureMaster specialFeatureMaster = DaoFacade.GetDao< SpecialFeatureMaster>();
            IList<ISpecialFeature> result = new List<ISpecialFeature>();
            
            // Results follow the input order, duplicates included. The first ID with no entry, or
            // with an unmapped TypeID, throws, so a partial list is never returned.
            foreach( uint id in ids) {
                SpecialFeatureMasterEntry entry = specialFeatureMaster.GetEntry(id.ToString()) as SpecialFeatureMasterEntry;
                if(entry == null) {
                    throw new MasterNotFoundException(new List<uint>(){id});                                              
                }

                if(!typeIDBuilderMap.ContainsKey(entry.TypeID)) {
                    throw new Exception(string.Format("Special feature type id: {0} is not implemented!", entry.TypeID));
                }

                var builder = (ISpecialFeatureBuilder) Activator.CreateInstance(typeIDBuilderMap[entry.TypeID]);
                result.Add( builder.BuildBySpecialFeatureMaster(entry) );
            }

            return result;
        }
    }
}
