/*
 * Runs a whole battle with no user input, placing the user side automatically each turn, and
 * stores the final result. Each loop pass sets up a turn, feeds the auto-placer's choices in as
 * the user's selection for side A, resolves the turn and either stops or brings in the next enemy
 * unit. Result stays unset until Execute has run.
 */
using System.Collections.Generic;

namespace Landetix.Model.Battle
{
    public class SummarizedAutoBattle
    {
        BattleInitParam initParam;

        public SummarizedAutoBattle(BattleInitParam initParam)
        {
            this.initParam = initParam;
        }

        public BattleResult Result { get; private set; }

        /// <summary>
        /// 簡易オート戦闘を実行し、結果を取得する
        /// </summary>
        public void Execute()
        {
            IBattle battle = Battle.Build(this.initParam);
            BattleAutoModeDeployer autoDeployer = new BattleAutoModeDeployer(battle.currentBattleType, true);

            bool isBattleFinished = false;
            while (!isBattleFinished)
            {
                battle.Operator.InitializeOneTurn();
                battle.Operator.UpdateSelectEnemyCharaOrder();

                // 出陣者を追加する
                battle.Operator.TryAddHelper();

                // 自動配置後の戦闘参加順を取得し、ユーザーの選択戦闘参加順として送る
                var autoDeployResult = autoDeployer.GetDeployResult(battle);
                this.UpdateSelectUserCharaOrder(battle, autoDeployResult);

                battle.Operator.ProcessOneTurn();

                // ターン終了と、戦闘終了の判定
                bool isBattleEnd = battle.IsAvailableResult();
                battle.Operator.FinalizeOneTurn();
                if (isBattleEnd) break;

                if (battle.IsSwitchableNextEnemyUnit())
                {
                    battle.Operator.SwitchNextEnemyUnit();
                    // After an enemy switch, side A's units are fully recovered only when the
                    // battle reports side A as damage-boosted.
                    if (battle.IsDamageBoosted(Side.A)) {
                        battle.Operator.RecoverUnitAll(Side.A);
                    }
                }
            }

            this.Result = battle.GetResult();
        }

        /// <summary>
        /// ユーザー選択戦闘参加順を、送る
        /// </summary>
        /// <param name="battle"></param>
        /// <param name="autoDeployResults"></param>
        void UpdateSelectUserCharaOrder(IBattle battle, List<BattleAutoModeDeployer.DeployResult> autoDeployResults)
        {
            var charaSelects = new List<BattleUserPlayer.CharaSelect>();
            // Only positions 0 to 2 are sent. Positions with no result or no character are
            // skipped, so fewer than three selections can be sent.
            for (int posIdx = 0; posIdx < 3; ++posIdx)
            {
                var result = autoDeployResults.Find(x => x.posIdx == posIdx);
                if (result == null || result.chara == null) continue;
                BattleUserPlayer.CharaSelect retval = new BattleUserPlayer.CharaSelect(result.chara, result.isUseSkill, posIdx);
                charaSelects.Add(retval);
            }

            battle.Operator.SpecifyUserCharaSelect(Side.A, charaSelects);
        }
    }
}
