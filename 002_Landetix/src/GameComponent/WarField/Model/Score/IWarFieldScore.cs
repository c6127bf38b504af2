/*
 * Keeps a score and a high score and raises GotScore with score data. It is told about target
 * areas, a war field win, a battle win and an occupied area.
 */
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Model.Score
{
    public interface IWarFieldScore
    {
        event System.Action<WarFieldScoreData> GotScore;
        uint Score { get; }
        uint HighScore { get; }

        void SetupTargetArea(List<IArea> areas);
        void WinWarField(uint winnerSide, List<IPlayer> opponentPlayers, List<IArea> areas);
        void WinBattle(IUnit winnerUnit, uint winnerUnitLastLife, IUnit defeatedUnit, uint defeatedUnitLastLife);
        void OccupyArea(IArea area);
    }
}
