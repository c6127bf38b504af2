/*
 * Turns character type effect master entries into effect objects, choosing a builder class by each
 * entry's TypeID.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character.CharacterType
{
    public class CharacterTypeEffectBuilder
    {
        /// <summary>
        /// A new effect kind needs an entry here and a builder class with a public parameterless
        /// constructor that implements ICharacterTypeEffectBuilder.
        /// </summary>
        static readonly IDictionary<uint, Type> typeIDBuilderMap = null;

        public CharacterTypeEffectBuilder ()
        {
        }

        static CharacterTypeEffectBuilder(){
            typeIDBuilderMap = new Dictionary<uint, Type>{
                {1u, typeof(ParameterFluctuationBuilder)},
                {2u, typeof(AbnormalStateToleranceBuilder)},
                {3u, typeof(AbnormalStateCausingBuilder)},
                {300u, typeof(CureBuilder)},
            };
        }

        public IList<ICharacterTypeEffect> BuildByIDs (IList<uint> ids)
        {   
            var dao = DaoFacade.GetDao<CharacterTypeEffectMaster>();
            var masters = dao.FindByIDs(ids);
            var characterTypeEffects = new List<ICharacterTypeEffect>();

            foreach(var master in masters){
                // An unmapped TypeID throws and ends the whole call, so no partial list is
                // returned.
                if(!typeIDBuilderMap.ContainsKey(master.TypeID)){
                    throw new System.Exception(string.Format("CharacterTypeEffect type id: {0} is not implemented!", master.TypeID));
                }

                // A fresh builder is created for each entry; results keep the order in which
                // FindByIDs returns the masters.
                ICharacterTypeEffectBuilder builder = (ICharacterTypeEffectBuilder)System.Activator.CreateInstance(typeIDBuilderMap[master.TypeID]);
                characterTypeEffects.Add(builder.BuildByCharacterTypeEffectMaster(master));
            }

            return characterTypeEffects;
        }


    }
}
