/*
 * Holds the title and description shown on the defeat screen; the constructor sets both, and only
 * this class or a subclass can change them.
 */
namespace Landetix.GameComponent.Pvp.BattleResult
{
    public class PvpBattleResultLoseModel
    {
        public PvpBattleResultLoseModel(string title, string strDescription)
        {
            Title = title;
            Description = strDescription;
        }

        public string Title { get; protected set; }

        public string Description { get; protected set; }
    }
}
