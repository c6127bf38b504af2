namespace Landetix.GameComponent.RankMatch
{
    /// <summary>
    /// ランクマッチ報酬の取得状況
    /// </summary>
    public enum RmcRewardAcquisitionState
    {
        /// <summary>
        /// 不明
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// 受け取り済み
        /// </summary>
        Received = 1,
        /// <summary>
        /// 未受け取り
        /// </summary>
        Missed = 2,
    }
}
