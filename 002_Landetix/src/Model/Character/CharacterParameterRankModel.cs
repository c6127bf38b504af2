/*
 * Wraps one parameter-rank master entry and exposes its ID and name. The constructor rejects null
 * with ArgumentNullException, so both getters can read the entry without checking it.
 * CharacterModel receives instances through its rank strategy when turning stats into ranks.
 */
using System;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character
{
    public class CharacterParameterRankModel
    {
        private CharacterParameterRankMasterEntry characterParameterRankMasterEntry;

        public CharacterParameterRankModel(CharacterParameterRankMasterEntry characterParameterRankMasterEntry)
        {
            if (characterParameterRankMasterEntry == null)
            {
                throw new ArgumentNullException("characterParameterRankMasterEntry");
            }

            this.characterParameterRankMasterEntry = characterParameterRankMasterEntry;
        }

        public uint ID
        {
            get { return characterParameterRankMasterEntry.ID; }
        }

        public string Name
        {
            get { return characterParameterRankMasterEntry.Name; }
        }
    }
}
