/*
 * Read-only view over one lineage master entry, exposing the character ID and the lineage ID that
 * CharacterModel.IsOnSameLineage compares.
 */
using Landetix.Dao;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character
{
    public class CharacterLineageModel
    {
        /// <summary>
        /// Not null-checked, so a model built from a null entry throws on either getter.
        /// </summary>
        CharacterLineageMasterEntry characterLineageMaster;

        public CharacterLineageModel(CharacterLineageMasterEntry characterLineageMaster)
        {
            this.characterLineageMaster = characterLineageMaster;
        }

        public uint CharacterID
        {
            get { return characterLineageMaster.CharacterID; }
        }

        public uint LineageID
        {
            get { return characterLineageMaster.LineageID; }
        }
    }
}
