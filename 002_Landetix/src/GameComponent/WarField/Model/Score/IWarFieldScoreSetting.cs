/*
 * Point values by area type, a perfect-area score, a per-unit score and a perfect-unit score.
 */
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Model.Score
{
    public interface IWarFieldScoreSetting
    {
        Dictionary<uint, uint> AreaScoreByAreaType { get; }
        uint AreaPerfectScore { get; }
        uint UnitScore { get; }
        uint UnitPerfectScore { get; }
    }
}
