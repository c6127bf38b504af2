namespace Landetix.GameComponent.RankMatch
{
    /// <summary>
    /// Backed by uint. Stop is 0, so the default value means no music is playing.
    /// </summary>
    public enum RmcBGMState : uint
    {
        /// <summary>
        /// 停止
        /// </summary>
        Stop = 0,

        /// <summary>
        /// 晴れ
        /// </summary>
        Sunny = 1,
        
        /// <summary>
        /// 大荒れ
        /// </summary>
        Fever = 2,
    
        /// <summary>
        /// 小康
        /// </summary>
        Truce = 3
    }
}
