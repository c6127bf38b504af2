/*
 * Keeps a deck unit of special-feature characters in step with its stored deck entries, and sums
 * the unit's four stats. Both SetCharacter overloads end in the raw-character overload. That
 * overload lets the base class place the character, then writes the character's InstanceID, or 0
 * for an empty slot, into the matching data entry. The stat totals walk Characters on every read
 * and skip empty slots. Where a character has a level-cap feature, its value is used in place of
 * the plain stat.
 */
namespace Landetix.Model.DeckUnit
{
    using System.Collections.Generic;
    using Landetix.Dao.PlayerData;
    using Landetix.Model.Character;
    using Landetix.Model.SpecialFeature;
    using Landetix.Model.SpecialFeature.Character;
    using Landetix.Model.Character.CharacterType;

    public class SpecialFeatureUserDeckUnitModel : DeckUnitBase<IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter>
    {
        /// <summary>
        /// The entry list is kept by reference, so writes made in SetCharacter land in the caller's
        /// list. The list needs an entry for every slot ID used, because slot n writes entry n - 1.
        /// </summary>
        public SpecialFeatureUserDeckUnitModel(CharacterTypeEffectApplicationModel characterTypeApplicationModel, byte unitID, byte slotNum, IList<IOrganizedSpecialFeatureUserCharacter> userCharacters, IList<UserDeckCharacterDataEntry> userDeckCharacterDataEntries)
            : base(characterTypeApplicationModel, unitID, slotNum, userCharacters)
        {
            this.UserDeckCharacterDataEntries = userDeckCharacterDataEntries;
        }

        /// <summary>
        /// Sums life over filled slots. A character with a LevelMaxModel found across contexts adds
        /// AffectedCharacterLife, computed with the unit's CharacterTypeEffectApplicationModel; any
        /// other character adds its Life. Example: a capped character that the feature rates 500, a
        /// plain one with Life 300 and an empty slot give 800.
        /// </summary>
        public uint TotalLifeWithSpecialFeature
        {
            get
            {
                uint totalLife = 0;
                foreach (IOrganizedSpecialFeatureUserCharacter character in Characters)
                {
                    if (character != null)
                    {
                        if (character.HasSpecialFeatureAcrossContexts<LevelMaxModel>())
                        {
                            totalLife += character.GetSpecialFeatureAcrossContexts<LevelMaxModel>().AffectedCharacterLife(character, CharacterTypeEffectApplicationModel);
                        }
                        else
                        {
                            totalLife += character.Life;
                        }
                    }
                }

                return totalLife;
            }
        }

        /// <summary>
        /// Attack, defense and wisdom below follow the same rule as life, each with its own
        /// Affected method and plain stat.
        /// </summary>
        public uint TotalAttackWithSpecialFeature
        {
            get
            {
                uint totalAttack = 0;
                foreach (IOrganizedSpecialFeatureUserCharacter character in Characters)
                {
                    if (character != null)
                    {
                        if (character.HasSpecialFeatureAcrossContexts<LevelMaxModel>())
                        {
                            totalAttack += character.GetSpecialFeatureAcrossContexts<LevelMaxModel>().AffectedCharacterAttack(character, CharacterTypeEffectApplicationModel);
                        }
                        else
                        {
                            totalAttack += character.Attack;
                        }
                    }
                }

                return totalAttack;
            }
        }

        public uint TotalDefenseWithSpecialFeature
        {
            get
            {
                uint totalDefense = 0;
                foreach (IOrganizedSpecialFeatureUserCharacter character in Characters)
                {
                    if (character != null)
                    {
                        if (character.HasSpecialFeatureAcrossContexts<LevelMaxModel>())
                        {
                            totalDefense += character.GetSpecialFeatureAcrossContexts<LevelMaxModel>().AffectedCharacterDefense(character, CharacterTypeEffectApplicationModel);
                        }
                        else
                        {
                            totalDefense += character.Defense;
                        }
                    }
                }

                return totalDefense;
            }
        }

        public uint TotalWisdomWithSpecialFeature
        {
            get
            {
                uint totalWisdom = 0;
                foreach (IOrganizedSpecialFeatureUserCharacter character in Characters)
                {
                    if (character != null)
                    {
                        if (character.HasSpecialFeatureAcrossContexts<LevelMaxModel>())
                        {
                            totalWisdom += character.GetSpecialFeatureAcrossContexts<LevelMaxModel>().AffectedCharacterWisdom(character, CharacterTypeEffectApplicationModel);
                        }
                        else
                        {
                            totalWisdom += character.Wisdom;
                        }
                    }
                }

                return totalWisdom;
            }
        }

        /// <summary>
        /// Stored deck rows, indexed by slot ID minus one; only SetCharacter writes to them.
        /// </summary>
        private IList<UserDeckCharacterDataEntry> UserDeckCharacterDataEntries
        {
            get;
            set;
        }

        public override IOrganizedSpecialFeatureUserCharacter SetCharacter(byte slotID, ISpecialFeatureUserCharacter userCharacterModel)
        {
            // The base placement runs first, so if it throws, the stored entry is left as it was.
            var set = base.SetCharacter(slotID, userCharacterModel);
            // Slot IDs are 1-based here: slot 1 writes entry 0, and slot 0 would index -1. An
            // emptied slot is recorded as ID 0.
            this.UserDeckCharacterDataEntries[slotID - 1].UserCharacterID = userCharacterModel != null ? userCharacterModel.InstanceID : 0;
            return set;
        }

        public override IOrganizedSpecialFeatureUserCharacter SetCharacter(byte slotID, IOrganizedSpecialFeatureUserCharacter userCharacterModel)
        {
            // Unwraps the organized character and forwards it, so both overloads go through the
            // entry update above; null clears the slot.
            return this.SetCharacter(slotID, userCharacterModel == null ? null : userCharacterModel.SpecialFeatureUserCharacter);
        }

        /// <summary>
        /// Binds each placed character to this unit's CharacterTypeEffectApplicationModel, the same
        /// model the totals above pass to the level-cap feature.
        /// </summary>
        protected override IOrganizedSpecialFeatureUserCharacter GetOrganizedUserCharacter(ISpecialFeatureUserCharacter userCharacter)
        {
            return new OrganizedSpecialFeatureUserCharacterModel(userCharacter, CharacterTypeEffectApplicationModel);
        }
    }
}
