namespace Landetix.GameComponent.Pvp.BattleResult
{
    /// <summary>
    /// Values start at 1, so zero matches no member of this enum.
    /// </summary>
    public enum RoundRangeType
    {
        Range1 = 1,
        Range2 = 2,
        Range3 = 3,
        Range4 = 4,
    }
}
