/*
 * Special feature that computes a character's stats as if the character were at its maximum level.
 * Each Affected method looks up the stat for CharacterMaxLevel and adds the character-type effect
 * for that stat. When a CharacterTypeEffectApplicationModel is given, the sum is then passed
 * through its ApplyParameterEffect.
 */
using Landetix.Dao.MasterData;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;

namespace Landetix.Model.SpecialFeature.Character
{
    /// <summary>
    /// Model that describe characters has attack, difense, life, luck parameters.
    /// </summary>
    public class LevelMaxModel : AbstractSpecialFeatureModelBase
    {
        public LevelMaxModel(SpecialFeatureMasterEntry specialFeatureMaster) : base(specialFeatureMaster)
        {
        }

        public uint AffectedCharacterLife(ILeveledCharacter character, CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel = null)
        {
            // Only life also adds LuckLifeBonus: a max-level life of 1000, a luck bonus of 50 and
            // a type effect of 20 give 1070 before any application model.
            uint life = character.GetLifeOfLevel(AffectedCharacterLevel(character)) + character.LuckLifeBonus + character.GetCharacterTypeEffect(CharacterModel.Properties.Life);
            return characterTypeEffectApplicationModel == null ? life : characterTypeEffectApplicationModel.ApplyParameterEffect(life, CharacterModel.Properties.Life);
        }

        /// <summary>
        /// Defense, attack and wisdom follow the same pattern as life, but without a luck bonus.
        /// </summary>
        public uint AffectedCharacterDefense(ILeveledCharacter character, CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel = null)
        {
            uint defense = character.GetDefenseOfLevel(AffectedCharacterLevel(character)) + character.GetCharacterTypeEffect(CharacterModel.Properties.Defence);
            return characterTypeEffectApplicationModel == null ? defense : characterTypeEffectApplicationModel.ApplyParameterEffect(defense, CharacterModel.Properties.Defence);
        }

        public uint AffectedCharacterAttack(ILeveledCharacter character, CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel = null)
        {
            uint attack = character.GetAtkOfLevel(AffectedCharacterLevel(character)) + character.GetCharacterTypeEffect(CharacterModel.Properties.Attack);
            return characterTypeEffectApplicationModel == null ? attack : characterTypeEffectApplicationModel.ApplyParameterEffect(attack, CharacterModel.Properties.Attack);
        }

        public uint AffectedCharacterWisdom(ILeveledCharacter character, CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel = null)
        {
            uint wisdom = character.GetWisdomOfLevel(AffectedCharacterLevel(character)) + character.GetCharacterTypeEffect(CharacterModel.Properties.Wisdom);
            return characterTypeEffectApplicationModel == null ? wisdom : characterTypeEffectApplicationModel.ApplyParameterEffect(wisdom, CharacterModel.Properties.Wisdom);
        }

        /// <summary>
        /// Every Affected method goes through here, so changing this rule changes all four stats
        /// together; the character's current level is never used.
        /// </summary>
        public uint AffectedCharacterLevel(ILeveledCharacter character)
        {
            return character.CharacterMaxLevel;
        }
    }
}
