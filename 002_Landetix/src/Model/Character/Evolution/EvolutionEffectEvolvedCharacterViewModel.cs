using Landetix.Model.Character;

namespace Landetix.Model.Character.Evolution
{
    /// <summary>
    /// Preview stats for the character an evolution produces, computed from master data at zero
    /// experience rather than from any user instance.
    /// </summary>
    public class EvolutionEffectEvolvedCharacterViewModel : IEvolutionEffectCharacterViewModel
    {
        public EvolutionEffectEvolvedCharacterViewModel(uint characterID, uint luck, string activeSkillName)
        {
            // A fresh builder per view model; the model is built by master ID, so no user progress
            // carries over.
            var builder = new CharacterBuilder();

            var characterModel = builder.BuildByCharacterID(characterID);

            CharacterID = characterID;
            // Level is whatever zero experience maps to, the starting level of the evolved form.
            CharacterLevel = characterModel.GetLevelOfExp(0);
            CharacterMaxLevel = characterModel.EnhancementLevelMax;
            // Only life gets a luck bonus here, so luck carried over from the pre-evolution
            // character raises HP but not attack, defense or wisdom.
            Life = characterModel.GetLifeOfLevel(CharacterLevel) + characterModel.GetLuckLifeBonusOfLuck(luck);
            Atk = characterModel.GetAtkOfLevel(CharacterLevel);
            Defense = characterModel.GetDefenseOfLevel(CharacterLevel);
            Wisdom = characterModel.GetWisdomOfLevel(CharacterLevel);
            // The skill name is taken from the caller rather than looked up from characterID.
            ActiveSkillName = activeSkillName;
        }

        /// <summary>
        /// たまごになった後のキャラのマスタID
        /// </summary>
        /// <value>
        /// The character ID.
        /// </value>
        public uint CharacterID { get; private set; }

        /// <summary>
        /// たまごになった後のキャラのレベル
        /// </summary>
        /// <value>
        /// The character level.
        /// </value>
        public uint CharacterLevel { get; private set; }

        /// <summary>
        /// たまごになった後のキャラのレベルMAX値
        /// </summary>
        /// <value>
        /// The character max level.
        /// </value>
        public uint CharacterMaxLevel { get; private set; }

        /// <summary>
        /// たまごになった後のキャラのHP
        /// </summary>
        /// <value>
        /// The life.
        /// </value>
        public uint Life { get; private set; }

        /// <summary>
        /// たまごになった後のキャラの物理攻撃力
        /// </summary>
        /// <value>
        /// The atk.
        /// </value>
        public uint Atk { get; private set; }

        /// <summary>
        /// たまごになった後のキャラの物理防御力
        /// </summary>
        /// <value>
        /// The defense.
        /// </value>
        public uint Defense { get; private set; }

        /// <summary>
        /// たまごになった後のキャラの魔法攻撃力/回復力
        /// </summary>
        /// <value>
        /// The wisdom.
        /// </value>
        public uint Wisdom { get; private set; }

        /// <summary>
        /// たまごになった後のキャラのアクティブスキル名
        /// </summary>
        /// <value>
        /// The name of the active skill.
        /// </value>
        public string ActiveSkillName { get; private set; }
    }
}
