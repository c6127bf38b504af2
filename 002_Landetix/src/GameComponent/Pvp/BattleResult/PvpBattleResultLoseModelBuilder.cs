/*
 * Builds PvpBattleResultLoseModel instances from fixed text: Build gives the text for the defeat
 * screen, and BuildForDebug gives other fixed strings.
 */
namespace Landetix.GameComponent.Pvp.BattleResult
{
    public class PvpBattleResultLoseModelBuilder
    {
        public PvpBattleResultLoseModelBuilder()
        {
        }

        public PvpBattleResultLoseModel Build()
        {
            string title = "勝利のためのヒント";
            string description = "１.攻撃順を決めるのは知力と運\n\u3000 高知力武将で先手を取ろう\n２.強化姫で訓練し、武将レベルを\n\u3000 一気にアップ\n３.ギリギリ勝てないときは大攻撃で\n\u3000 ダメージ1.5倍";

            return new PvpBattleResultLoseModel(title, description);
        }

        public PvpBattleResultLoseModel BuildForDebug()
        {
            string title = "ほげほげ";
            string description = "われわれは宇宙人だ。われわれは宇宙人だ。\nわれわれは宇宙人だ。われわれは宇宙人だ。\nわれわれは宇宙人だ。";

            return new PvpBattleResultLoseModel(title, description);
        }
    }
}
