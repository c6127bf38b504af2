/*
 * Holds the points before and after a loss; they are read-only outside the constructor. The
 * builder creates one from given values or from fixed debug values.
 */
namespace Landetix.GameComponent.RankMatch.BattleResult
{
    public class BattleResultLoseModel
    {
        public BattleResultLoseModel(int oldPoint, int newPoint) {
            this.OldPoint = oldPoint;
            this.NewPoint = newPoint;
        }

        public int OldPoint { get; private set; }

        public int NewPoint { get; private set; }
    }

    public class BattleResultLoseModelBuilder
    {
        public BattleResultLoseModelBuilder() {}

        public BattleResultLoseModel Build(int oldPoint, int newPoint) {
            return new BattleResultLoseModel(oldPoint, newPoint);
        }

        public BattleResultLoseModel BuildForDebug() {
            // Debug data showing a drop from 40 to 20 points.
            return new BattleResultLoseModel(40, 20);
        }
    }
}
