/*
 * Creates CharacterLineageModel wrappers from lineage master entries, either for a single
 * character or for every character that shares a lineage ID.
 */
using System.Collections.Generic;
using Landetix.Dao;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character
{
    public class CharacterLineageBuilder
    {
        public CharacterLineageBuilder()
        {
        }

        public CharacterLineageModel BuildByMaster(CharacterLineageMasterEntry master)
        {
            return new CharacterLineageModel(master);
        }

        public CharacterLineageModel BuildByCharacterID(uint characterID)
        {
            CharacterLineageMaster dao = TeldaRel.Transaction.Dao.GetInstance<CharacterLineageMaster>();
            CharacterLineageMasterEntry entry = dao.FindByCharacterID(characterID);
            if (entry == null)
            {
                // A character without a lineage entry gets null, not an empty model.
                // CharacterBuilder stores that null in CharacterModel.LineageModel, and
                // IsOnSameLineage checks for it.
                return null;
            }

            return BuildByMaster(entry);
        }

        public IList<CharacterLineageModel> BuildByLineageID(uint lineageID)
        {
            IList<CharacterLineageModel> models = new List<CharacterLineageModel>();

            CharacterLineageMaster dao = TeldaRel.Transaction.Dao.GetInstance<CharacterLineageMaster>();
            List<CharacterLineageMasterEntry> entries = dao.FindByLineageID(lineageID);
            // Builds one model per entry, in the order FindByLineageID returns them.
            entries.ForEach(master => models.Add(BuildByMaster(master)));

            return models;
        }
    }
}
