namespace Landetix.GameComponent.Pvp.BattleResult
{
    /// <summary>
    /// Range0 stands for no range.
    /// </summary>
    public enum RoundRangeType
    {
        Range0 = 0,
        Range1 = 1,
        Range2 = 2,
        Range3 = 3,
        Range4 = 4,
    }
}
