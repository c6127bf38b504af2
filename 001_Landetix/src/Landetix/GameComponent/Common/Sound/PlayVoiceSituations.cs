namespace Landetix.GameComponent.Common.Sound
{
    /// <summary>
    /// Values are implicit from Nothing = 0, so adding a member anywhere but the end renumbers
    /// every member after it.
    /// </summary>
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
    }
}
