/*
 * Touch guard keys: entering and leaving pairs for event PvP screens, plus one for entering a
 * challenge war field with gems.
 */
namespace Landetix.Model
{
    public enum TouchGuardKeys
    {
        EvnetPvpEnteringBattleLog,
        EvnetPvpLeavingBattleLog,
        EventPvpEnteringDeckSelection,
        EventPvpLeavingDeckSelection,
        ChallengeWarFieldEnterChallengeWarFieldUsingGemDialog,
    }
}
