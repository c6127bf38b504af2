namespace Landetix.Dao.MasterData
{
    /// <summary>
    /// Numbering starts at 1, so zero is not a defined invocation timing.
    /// </summary>
    public enum TraitInvocationType : uint
    {
        // 起動
        BattleStart = 1, // バトルスタート時
        TurnStart = 2, //ターンスタート時
        Attack = 3, // 攻撃時
        Defense = 4, // 防御時
    }
}
