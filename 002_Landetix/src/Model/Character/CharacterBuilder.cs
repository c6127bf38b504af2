/*
 * Builds fully assembled CharacterModel objects from character master entries. Every public build
 * path ends in BuildByCharacterMaster. That method maps two numeric type codes to curves and
 * builds the limit-break model, then the level model that wraps it. It then collects attribute,
 * clan, trait, resistance, skill, lineage, type and extra-feature models from their own builders.
 * The single-ID and multi-ID lookups throw CharacterMasterNotFoundException when entries are
 * missing, while the job and all-characters paths return whatever the master data yields.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao;
using Landetix.Dao.MasterData;
using Landetix.Exceptions;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.ExtraFeature;
using Landetix.Model.Character.Trait;
using Landetix.Model.Clan;
using Landetix.Model.Curve;
using UnityEngine;

namespace Landetix.Model.Character
{
    /// <summary>
    /// Holds no state, so one instance can be reused for many builds or created fresh per call.
    /// </summary>
    public class CharacterBuilder
    {
        public CharacterBuilder()
        {
        }

        /// <summary>
        /// Characters the model by character ID.
        /// </summary>
        /// <returns>The model by character ID.</returns>
        /// <param name="id">Identifier.</param>
        /// <exception cref="CharacterMasterNotFoundException">If master not found.</exception>
        public CharacterModel BuildByCharacterID(uint id)
        {
            // Fetches the character master table from the transaction heap, keyed by the full type
            // name string of CharacterMaster.
            CharacterMaster master = (CharacterMaster)TeldaRel.Transaction.HeapManager.Get(typeof(CharacterMaster).ToString());
            // Entries are keyed by the ID's decimal string, so ID 42 is looked up as "42"; a null
            // result means the ID is absent.
            CharacterMasterEntry characterMaster = (CharacterMasterEntry)master.GetEntry(id.ToString());
            if (characterMaster == null)
            {
                // Raised before any sub-model is built, so a missing ID never yields a partial
                // model.
                throw new CharacterMasterNotFoundException(id);
            }

            return BuildByCharacterMaster(characterMaster);
        }

        public CharacterModel BuildByCharacterMaster(CharacterMasterEntry characterMaster)
        {
            // Resolved first because the same curve object goes both into the limit-break model
            // and into the CharacterModel, where it drives base stat growth. An EnhancementType
            // outside 1 to 3 throws ArgumentOutOfRangeException and aborts the whole build.
            CurveBase enhancementCurve = GetEnhancementCurveByType(characterMaster.EnhancementType);
            // Built before the level model because that model receives this instance. The same
            // instance is then passed to CharacterModel, so the level range and the limit-break
            // stat bonus both come from one object.
            CharacterLimitBreakModel characterLimitBreakModel = new CharacterLimitBreakModelBuilder()
                .BuildByCharacterMaster(characterMaster, enhancementCurve);

            // The experience curve comes from its own 1 to 3 type code and spans ExpByLevelMin to
            // ExpByLevelMax, with EnhancementLevelMax as the normal level cap.
            CharacterLevelModel characterLevelModel = new CharacterLevelModel(
                                                          GetExpByLevelCurveByType(characterMaster.ExpByLevelType),
                                                          characterMaster.ExpByLevelMin,
                                                          characterMaster.ExpByLevelMax,
                                                          characterMaster.EnhancementLevelMax,
                                                          characterLimitBreakModel);
            CharacterAttributeModel attributeModel = new CharacterAttributeBuilder().BuildByAttributeID(characterMaster.AttributeID);
            ClanModel clanModel = new ClanBuilder().BuildByClanID(characterMaster.BelongingTo);

            TraitModel traitModel = TraitModelBuilder.BuildByTraitHolderData(characterMaster);
            ResistanceModel resistanceModel = new ResistanceModelBuilder().BuildByResistanceHolderData(characterMaster);

            // One skill builder serves both the normal and the super skill lookups.
            var skillBuilder = new BattleActiveSkillBuilder();
            BattleActiveSkillModel skill = skillBuilder.BuildByID(characterMaster.SkillID);
            BattleActiveSkillModel superSkill = skillBuilder.BuildByID(characterMaster.SuperSkillID);

            // lineage master
            CharacterLineageModel characterLineageModel
                = new CharacterLineageBuilder().BuildByCharacterID(characterMaster.ID);

            CharacterTypeModel characterTypeModel
                = new CharacterTypeBuilder().BuildByID(characterMaster.CharacterTypeID);

            CharacterExtraFeatureModel characterExtraFeatureModel
                = new CharacterExtraFeatureModelBuilder().BuildByID(characterMaster.ID);

            // LineageModel may be null here, because the lineage builder returns null for a
            // character without a lineage entry. A new rank strategy is created for each model.
            CharacterModel characterModel = new CharacterModel(characterMaster, enhancementCurve, characterLevelModel, attributeModel, clanModel,
                                                traitModel, resistanceModel, skill, superSkill, new CharacterParameterRankStrategy(), characterLineageModel,
                                                characterTypeModel, characterExtraFeatureModel, characterLimitBreakModel);

            return characterModel;
        }

        /// <summary>
        /// returns models of characters which has selected jobID
        /// </summary>
        /// <returns>The models.</returns>
        /// <param name="jobID">Job ID.</param>
        public IList<CharacterModel> BuildByJobID(uint jobID)
        {
            // Goes through the transaction Dao registry rather than the heap lookup used by
            // BuildByCharacterID.
            CharacterMaster characterMasterDao = TeldaRel.Transaction.Dao.GetInstance<CharacterMaster>();
            IList<CharacterModel> models = new List<CharacterModel>();

            // Models are added in the order FindByJobID returns entries. An entry with an
            // unsupported curve type throws, and the partly filled list is discarded.
            characterMasterDao.FindByJobID(jobID).ForEach(characterMaster => models.Add(BuildByCharacterMaster(characterMaster)));

            return models;
        }

        /// <summary>
        /// Builds the models of characters by IDs specified by <paramref name="characterIDs"/>.
        /// </summary>
        /// <param name ="characterIDs">List of the character ids</param>
        /// <returns>List of character models</returns>
        /// <exception cref="CharacterMasterNotFoundException">If master not found.</exception>
        public IList<CharacterModel> BuildByCharacterIDs(IList<uint> characterIDs)
        {
            CharacterMaster characterMasterDao = TeldaRel.Transaction.Dao.GetInstance<CharacterMaster>();
            IList<CharacterModel> models = new List<CharacterModel>();

            // All found entries are built first, and only then is the count compared with the
            // requested IDs.
            characterMasterDao.FindByIDs(characterIDs).ForEach(
                characterMaster => models.Add(BuildByCharacterMaster(characterMaster)));

            // Example: requesting [1, 2, 3] when only 1 and 3 exist yields two models, so this
            // branch runs.
            if (characterIDs.Count != models.Count)
            {
                // Set difference: start from the requested IDs and remove each ID that produced a
                // model. What remains (2 in the example) is reported in the exception. Duplicate
                // requested IDs collapse into one set entry.
                var ids = new HashSet<uint>(characterIDs);

                foreach (CharacterModel model in models)
                {
                    ids.Remove(model.CharacterID);
                }

                var idArray = new uint[ids.Count];
                ids.CopyTo(idArray);
                throw new CharacterMasterNotFoundException(idArray);
            }

            return models;
        }

        /// <summary>
        /// returns models of all characters
        /// </summary>
        /// <returns>The models.</returns>
        public IList<CharacterModel> BuildAll()
        {
            IList<CharacterModel> models = new List<CharacterModel>();
            // Uses DaoFacade, a third access route to the same master table, and builds every
            // entry it holds.
            CharacterMaster dao = DaoFacade.GetDao<CharacterMaster>();
            // One entry with an unsupported curve type makes the whole call throw.
            dao.Entries<CharacterMasterEntry>().ForEach(characterMaster => models.Add(BuildByCharacterMaster(characterMaster)));
            return models;
        }

        /// <summary>
        /// Maps a master type code to a shared PowerModel curve: 1 is Early, 2 is Normal, 3 is
        /// Late. Any other value, including 0, throws.
        /// </summary>
        private CurveBase GetEnhancementCurveByType(uint enhancementType)
        {
            switch (enhancementType)
            {
                case 1:
                    return PowerModel.Early;
                case 2:
                    return PowerModel.Normal;
                case 3:
                    return PowerModel.Late;
                default:
                    throw new ArgumentOutOfRangeException(enhancementType + " is not supported!");
            }
        }

        /// <summary>
        /// Applies the same 1 to 3 mapping to the experience-per-level type code.
        /// </summary>
        private CurveBase GetExpByLevelCurveByType(uint expByLevelType)
        {
            switch (expByLevelType)
            {
                case 1:
                    return PowerModel.Early;
                case 2:
                    return PowerModel.Normal;
                case 3:
                    return PowerModel.Late;
                default:
                    throw new ArgumentOutOfRangeException(expByLevelType + " is not supported!");
            }
        }
    }
}
