/*
 * Holds a temporary deck lineup that can be edited in memory and previewed against a pending move.
 * Current totals come from SumWithSpecialFeature over the slots. SetReplaceCandidate records a
 * slot and a character. ProspectedCharacters then builds the lineup as it would be after that
 * move, and ProspectedCharacterTypeEffectApplicationModel collects type effects from that lineup.
 * Both are cached until the candidate or a slot changes. The prospected totals read both caches,
 * so they follow the candidate without touching the current slots. No data entries are written.
 */
namespace Landetix.Model.DeckUnit
{
    using System;
    using System.Collections.Generic;
    using Landetix.Model.Character;
    using Landetix.Model.SpecialFeature;
    using Landetix.Model.SpecialFeature.Character;
    using Landetix.Model.Character.CharacterType;

    public class TmpSpecialFeatureUserDeckUnitModel : DeckUnitBase<IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter>
    {
        public TmpSpecialFeatureUserDeckUnitModel(CharacterTypeEffectApplicationModel characterTypeApplicationModel, byte unitID, byte slotNum, IList<IOrganizedSpecialFeatureUserCharacter> userCharacters)
            : base(characterTypeApplicationModel, unitID, slotNum, userCharacters)
        {
            // A null candidate makes the prospected lineup equal the current slots; null caches
            // mean not yet computed.
            this.replaceCandidateSlotID = 0;
            this.replaceCandidate = null;
            this.prospectedCharactersCache = null;
            this.prospectedCharacterTypeEffectApplicationModelCache = null;
        }

        /// <summary>
        /// Totals of the current slots, as in SpecialFeatureUserDeckUnitModel: a level-cap feature
        /// gives its own value in place of the character's, and empty slots add nothing.
        /// </summary>
        public uint TotalLifeWithSpecialFeature
        {
            get { return SumWithSpecialFeature(c => c.Life, (f, c) => f.AffectedCharacterLife(c, CharacterTypeEffectApplicationModel)); }
        }

        public uint TotalAttackWithSpecialFeature
        {
            get { return SumWithSpecialFeature(c => c.Attack, (f, c) => f.AffectedCharacterAttack(c, CharacterTypeEffectApplicationModel)); }
        }

        public uint TotalDefenseWithSpecialFeature
        {
            get { return SumWithSpecialFeature(c => c.Defense, (f, c) => f.AffectedCharacterDefense(c, CharacterTypeEffectApplicationModel)); }
        }

        public uint TotalWisdomWithSpecialFeature
        {
            get { return SumWithSpecialFeature(c => c.Wisdom, (f, c) => f.AffectedCharacterWisdom(c, CharacterTypeEffectApplicationModel)); }
        }

        /// <summary>
        /// Shared loop for the four current totals: plain reads the raw stat, and affected asks the
        /// level-cap feature for its value. Example: a capped character that the feature rates 40
        /// and a plain one with Attack 25 give 65 for attack.
        /// </summary>
        private uint SumWithSpecialFeature(Func<IOrganizedSpecialFeatureUserCharacter, uint> plain, Func<LevelMaxModel, IOrganizedSpecialFeatureUserCharacter, uint> affected)
        {
            uint total = 0;
            foreach (IOrganizedSpecialFeatureUserCharacter character in Characters)
            {
                if (character == null) { continue; }
                total += character.HasSpecialFeatureAcrossContexts<LevelMaxModel>()
                    ? affected(character.GetSpecialFeatureAcrossContexts<LevelMaxModel>(), character)
                    : plain(character);
            }
            return total;
        }

        /// <summary>
        /// Built on first read from the recorded candidate and reused until ResetCache clears it.
        /// GetProspectedCharacters never returns null, so a computed list is not rebuilt on later
        /// reads.
        /// </summary>
        public IList<ISpecialFeatureUserCharacter> ProspectedCharacters
        {
            get
            {
                if (prospectedCharactersCache == null)
                {
                    prospectedCharactersCache = GetProspectedCharacters(replaceCandidateSlotID, replaceCandidate);
                }
                return prospectedCharactersCache;
            }
        }

        /// <summary>
        /// Built from ProspectedCharacters, so reading it also fills that cache; ResetCache clears
        /// both together.
        /// </summary>
        public CharacterTypeEffectApplicationModel ProspectedCharacterTypeEffectApplicationModel
        {
            get
            {
                if (prospectedCharacterTypeEffectApplicationModelCache == null)
                {
                    prospectedCharacterTypeEffectApplicationModelCache = GetProspectedCharacterTypeEffectApplicationModel(ProspectedCharacters);
                }
                return prospectedCharacterTypeEffectApplicationModelCache;
            }
        }

        /// <summary>
        /// Sums life over the prospected lineup using the prospected effect model, not the unit's
        /// own. Prospected entries are unwrapped characters, so a character without a level-cap
        /// feature has the effects applied explicitly through ApplyParameterEffect on its raw Life.
        /// Empty slots add nothing.
        /// </summary>
        public uint TotalProspectedLifeWithSpecialFeature
        {
            get
            {
                uint totalProspectedLife = 0;
                foreach (ISpecialFeatureUserCharacter character in ProspectedCharacters)
                {
                    if (character != null)
                    {
                        if (character.HasSpecialFeatureAcrossContexts<LevelMaxModel>())
                        {
                            totalProspectedLife += character.GetSpecialFeatureAcrossContexts<LevelMaxModel>().AffectedCharacterLife(character, ProspectedCharacterTypeEffectApplicationModel);
                        }
                        else
                        {
                            totalProspectedLife += this.ProspectedCharacterTypeEffectApplicationModel.ApplyParameterEffect(character.Life, CharacterModel.Properties.Life);
                        }
                    }
                }

                return totalProspectedLife;
            }
        }

        /// <summary>
        /// Attack, defense and wisdom below repeat this scheme, each with its own property key.
        /// </summary>
        public uint TotalProspectedAttackWithSpecialFeature
        {
            get
            {
                uint totalProspectedAttack = 0;
                foreach (ISpecialFeatureUserCharacter character in ProspectedCharacters)
                {
                    if (character != null)
                    {
                        if (character.HasSpecialFeatureAcrossContexts<LevelMaxModel>())
                        {
                            totalProspectedAttack += character.GetSpecialFeatureAcrossContexts<LevelMaxModel>().AffectedCharacterAttack(character, ProspectedCharacterTypeEffectApplicationModel);
                        }
                        else
                        {
                            totalProspectedAttack += this.ProspectedCharacterTypeEffectApplicationModel.ApplyParameterEffect(character.Attack, CharacterModel.Properties.Attack);
                        }
                    }
                }

                return totalProspectedAttack;
            }
        }

        public uint TotalProspectedDefenseWithSpecialFeature
        {
            get
            {
                uint totalProspectedDefense = 0;
                foreach (ISpecialFeatureUserCharacter character in ProspectedCharacters)
                {
                    if (character != null)
                    {
                        if (character.HasSpecialFeatureAcrossContexts<LevelMaxModel>())
                        {
                            totalProspectedDefense += character.GetSpecialFeatureAcrossContexts<LevelMaxModel>().AffectedCharacterDefense(character, ProspectedCharacterTypeEffectApplicationModel);
                        }
                        else
                        {
                            totalProspectedDefense += this.ProspectedCharacterTypeEffectApplicationModel.ApplyParameterEffect(character.Defense, CharacterModel.Properties.Defence);
                        }
                    }
                }

                return totalProspectedDefense;
            }
        }

        public uint TotalProspectedWisdomWithSpecialFeature
        {
            get
            {
                uint totalProspectedWisdom = 0;
                foreach (ISpecialFeatureUserCharacter character in ProspectedCharacters)
                {
                    if (character != null)
                    {
                        if (character.HasSpecialFeatureAcrossContexts<LevelMaxModel>())
                        {
                            totalProspectedWisdom += character.GetSpecialFeatureAcrossContexts<LevelMaxModel>().AffectedCharacterWisdom(character, ProspectedCharacterTypeEffectApplicationModel);
                        }
                        else
                        {
                            totalProspectedWisdom += this.ProspectedCharacterTypeEffectApplicationModel.ApplyParameterEffect(character.Wisdom, CharacterModel.Properties.Wisdom);
                        }
                    }
                }

                return totalProspectedWisdom;
            }
        }

        /// <summary>
        /// Records the pending move and clears both caches, so the next prospected read reflects
        /// it. Passing null leaves every prospected total computed over the current slots.
        /// </summary>
        public void SetReplaceCandidate(byte slotID, ISpecialFeatureUserCharacter replaceCandidate)
        {
            // Only unwrapped characters are accepted, keeping the prospected list uniform, since
            // every other entry in it is unwrapped through SpecialFeatureUserCharacter. A wrapper
            // throws before any state changes.
            if (replaceCandidate is IOrganizedSpecialFeatureUserCharacter)
            {
                throw new Exception("Can't specify IOrganizedSpecialFeatureUserCharacter as a replace candidate!");
            }

            this.replaceCandidateSlotID = slotID;
            this.replaceCandidate = replaceCandidate;

            ResetCache();
        }

        public override IOrganizedSpecialFeatureUserCharacter SetCharacter(byte slotID, ISpecialFeatureUserCharacter userCharacterModel)
        {
            // The caches are cleared before the base call, so a placement that throws still leaves
            // no stale prospected lineup.
            ResetCache();

            return base.SetCharacter(slotID, userCharacterModel);
        }

        public override IOrganizedSpecialFeatureUserCharacter SetCharacter(byte slotID, IOrganizedSpecialFeatureUserCharacter userCharacterModel)
        {
            // Unwraps and forwards, so this overload also resets the caches.
            return this.SetCharacter(slotID, userCharacterModel == null ? null : userCharacterModel.SpecialFeatureUserCharacter);
        }

        /// <summary>
        /// Computes a prospected effect model for any slot and candidate without reading or
        /// changing the recorded candidate or the caches.
        /// </summary>
        public CharacterTypeEffectApplicationModel GetProspectedCharacterTypeEffectApplicationModel(byte replaceCandidateSlotID, ISpecialFeatureUserCharacter replaceCandidate)
        {
            IList<ISpecialFeatureUserCharacter> prospectedCharacters = GetProspectedCharacters(replaceCandidateSlotID, replaceCandidate);
            return GetProspectedCharacterTypeEffectApplicationModel(prospectedCharacters);
        }

        /// <summary>
        /// Builds one entry per slot in SlotIds order. Example with slots 1:A, 2:B, 3:C and
        /// candidate B for slot 1: slot 1 gets B; slot 2 holds B's InstanceID, so it gets A from
        /// slot 1; slot 3 keeps C; the result is B, A, C. A candidate not yet in the unit only
        /// replaces its target slot. If the target slot is empty, the candidate's old slot becomes
        /// empty.
        /// </summary>
        private IList<ISpecialFeatureUserCharacter> GetProspectedCharacters(byte replaceCandidateSlotID, ISpecialFeatureUserCharacter replaceCandidate)
        {
            IList<ISpecialFeatureUserCharacter> prospectedCharacters = new List<ISpecialFeatureUserCharacter>();
            foreach (byte slotID in this.SlotIds)
            {
                if (slotID == replaceCandidateSlotID && replaceCandidate != null)
                {
                    prospectedCharacters.Add(replaceCandidate);
                }
                else if (replaceCandidate != null && this.GetCharacter(slotID) != null && replaceCandidate.InstanceID == this.GetCharacter(slotID).InstanceID)
                {
                    // Swap: the slot that held the candidate takes whatever sits in the target
                    // slot, or null if that slot is empty.
                    prospectedCharacters.Add(GetCharacter(replaceCandidateSlotID) == null ? null : GetCharacter(replaceCandidateSlotID).SpecialFeatureUserCharacter);
                }
                else
                {
                    prospectedCharacters.Add(GetCharacter(slotID) == null ? null : GetCharacter(slotID).SpecialFeatureUserCharacter);
                }
            }

            return prospectedCharacters;
        }

        private CharacterTypeEffectApplicationModel GetProspectedCharacterTypeEffectApplicationModel(IList<ISpecialFeatureUserCharacter> prospectedCharacters)
        {
            // A new model on each call, filled only with the BasicEffects of each filled
            // prospected slot's current character type; empty slots contribute nothing.
            CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel = new CharacterTypeEffectApplicationModel();
            foreach (ISpecialFeatureUserCharacter userCharacter in prospectedCharacters)
            {
                if (userCharacter == null)
                {
                    continue;
                }

                foreach (ICharacterTypeEffect characterTypeEffect in userCharacter.CurrentCharacterTypeModel.BasicEffects)
                {
                    characterTypeEffectApplicationModel.CharacterTypeEffects.Add(characterTypeEffect);
                }
            }

            return characterTypeEffectApplicationModel;
        }

        private void ResetCache()
        {
            prospectedCharactersCache = null;
            prospectedCharacterTypeEffectApplicationModelCache = null;
        }

        /// <summary>
        /// Wraps each character with the unit's own effect model, which the current totals use; the
        /// prospected totals use the separate model built above.
        /// </summary>
        protected override IOrganizedSpecialFeatureUserCharacter GetOrganizedUserCharacter(ISpecialFeatureUserCharacter userCharacter)
        {
            return new OrganizedSpecialFeatureUserCharacterModel(userCharacter, CharacterTypeEffectApplicationModel);
        }

        /// <summary>
        /// Target slot of the pending move; it only matters while replaceCandidate is non-null.
        /// </summary>
        private byte replaceCandidateSlotID;

        private ISpecialFeatureUserCharacter replaceCandidate;

        private IList<ISpecialFeatureUserCharacter> prospectedCharactersCache;

        private CharacterTypeEffectApplicationModel prospectedCharacterTypeEffectApplicationModelCache;
    }
}
