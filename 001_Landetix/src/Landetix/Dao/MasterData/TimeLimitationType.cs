namespace Landetix.Dao.MasterData
{
    /// <summary>
    /// 期間を示す.
    /// 1.曜日のみ, 2.時間帯, 3.曜日と時間帯, 4.NPCイベント, 5.PvPイベント, 6.アリーナイベント
    /// </summary>
    public enum TimeLimitationType
    {
        DayOfWeek = 1,
        TimeSpan = 2,
        DayOfWeekWithTimeSpan = 3,
        NPCEvent = 4,
        PvpEvent = 5,
        RankMatchEvent = 6,
        /// <summary>
        /// NoLimitation is 7, not 0, so an unset value matches none of these members.
        /// </summary>
        NoLimitation = 7, // 制限未使用
    }
}
