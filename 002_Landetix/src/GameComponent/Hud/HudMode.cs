/*
 * Lists the modes the HUD can be in. Values are implicit, counting up from City at 0, so inserting
 * or reordering a member changes the number of every member after it.
 */
namespace Landetix.GameComponent.Hud
{
    public enum HudMode
    {
        /// <summary>都市</summary>
        City,
        NonCity,
        WorldScenario,
        ReinforcementScenario,
        EventScenario,

        /// <summary>ガチャ</summary>
        Gacha,
        CharacterBanishment,
        DeckOrganize,
        CharacterEnhancement,

        /// <summary>キャラ進化選択</summary>
        CharacterEvolution,
        CharacterTraitTransmission,
        CharacterTraitInheritance,
        NPCWarField,
        Pvp,
        Profile,
        CharacterOwnList,
        CharacterDictionary,
        RankMatch,
        OnlyToCity,
        ChallengeWarFieldTop,
        ChallengeWarFieldConfirmation,
    }
}
