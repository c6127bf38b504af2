namespace Landetix.Dao.MasterData
{
    /// <summary>
    /// No member has the value zero, so an unset field names no scene.
    /// </summary>
    public enum SwitchSceneType : uint
    {
        WorldScenario = 1, // 本編自由ストーリー画面
        ReinforcementScenario = 2, // 強化クエスト
        EventScenario = 3, // イベントクエスト

        NPCWarField = 4, // マルチプレイイベント（WarField）
        Pvp = 5, // マルチプレイイベント（Pvp）

        RankMatch = 6, // アリーナ
    }
}
