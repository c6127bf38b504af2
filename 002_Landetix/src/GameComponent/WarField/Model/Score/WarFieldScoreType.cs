/*
 * Score kinds numbered explicitly from 1 to 7, splitting unit defeats, castle and fort occupation,
 * perfect results and bonuses.
 */
namespace Landetix.GameComponent.WarField.Model.Score
{
    public enum WarFieldScoreType
    {
        DefeatUnit          = 1,
        DefeatUnitPerfect   = 2,
        OccupyAreaCastle    = 3,
        OccupyAreaFort      = 4,
        OccupyAreaPerfect   = 5,
        DefeatUnitBonus     = 6,
        DefeatRareUnitBonus = 7,
    }
}
