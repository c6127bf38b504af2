/*
 * Voice-cue situations numbered implicitly, with Nothing as 0 and DeckOrganizeSetCharacter as 17.
 * The lower-case s_ members continue that count, so s_skill_a is 18. Inserting or reordering any
 * member shifts every later value.
 */
namespace Landetix.GameComponent.Common.Sound
{
    public enum PlayVoiceSituations
    {
        Nothing,
        BattleSkillCutin,
        BattleOugiCutin,
        BattleHPZero,
        BattleAttack_Large,
        BattleAttack_Middle,
        BattleAttack_Small,
        BattleDamage_Large,
        BattleDamage_Middle,
        BattleDamage_Small,
        BattleUnitSelection,
        BattleBossDefeat,
        GachaCharacterAppear,
        ReinforceResult,
        EvolutionResult,
        AssetDownloadCharacterAppear,
        WarFieldRecoverEmptyLife,
        DeckOrganizeSetCharacter,
        // The battle's voice cues, by the names it plays them under.
        s_skill_a,
        s_skill_b,
        s_normal_attack_a,
        s_normal_attack_b,
        s_normal_attack_c,
        s_tap,
        s_damage_boss,
        s_normal_damage_a,
        s_normal_damage_b,
        s_normal_damage_c,
        /// <summary>
        /// s_hp_zero is 28, the highest value in the enum.
        /// </summary>
        s_hp_zero,
    }
}
