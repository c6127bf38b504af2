/*
 * Picks the BGM bank for a battle. An explicit name in the init parameters wins. Otherwise the
 * normal bank is used, replaced by the boss bank for main-unit battles, and by the PvP bank for
 * another-player battles; PvP is checked last, so it wins.
 */
using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
    public static class BattleBGMBankData
    {
        public static string GetBankName(BattleInitParam initParam)
        {
            if (!string.IsNullOrEmpty(initParam.BattleBGMBankName))
            {
                return initParam.BattleBGMBankName;
            }

            var bankName = "BattleNormalBGM";

            if (BattleSceneSingletonBase<BattleGameInfo>.Instance.initParam.IsMainUnitBattle)
            {
                bankName = DefaultBossBattleBgmBank;
            }

            if (BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.IsAnotherPlayerBattleType)
            {
                bankName = "PvpBattleBGM";
            }

            return bankName;
        }

        public static readonly string DefaultBossBattleBgmBank = "BattleSpecialBGM";
    }
}
