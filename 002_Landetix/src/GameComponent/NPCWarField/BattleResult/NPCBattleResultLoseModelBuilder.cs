/*
 * Produces NPCBattleResultLoseModel instances with fixed text. Build gives a hint title with three
 * numbered hint lines, and BuildForDebug gives placeholder text.
 */
namespace Landetix.GameComponent.NPCWarField.BattleResult
{
	/// <summary>
	/// NPCバトルリザルトModelBuilder
	/// </summary>
	public class NPCBattleResultLoseModelBuilder
	{
		public NPCBattleResultLoseModel Build()
		{
            string Title = "勝利のためのヒント";
            string hints = "１.特性「キラー」で、相性の良い\n\u3000 主家に大ダメージ\n２.強化姫で訓練し、武将レベルを\n\u3000 一気にアップ\n３.ギリギリ勝てないときは大攻撃で\n\u3000 ダメージ1.5倍";

            return new NPCBattleResultLoseModel(Title, hints);
        }

        public NPCBattleResultLoseModel BuildForDebug()
        {
            string Title = "ほげほげ";
            string hints = "われわれは宇宙人だ。われわれは宇宙人だ。\nわれわれは宇宙人だ。われわれは宇宙人だ。\nわれわれは宇宙人だ。";

            return new NPCBattleResultLoseModel(Title, hints);
        }
	}
}
