namespace Landetix.GameComponent.ChallengeWarField.Model
{
    /// <summary>
    /// ポイント精算の定数
    /// </summary>
	public static class PointResultConst
    {
        /// <summary>
        /// ターンボーナス計算用
        /// </summary>
        /// <remarks>
        /// NOTE: defineでは循環参照のエラーが吐かれるためstaticを利用
        /// </remarks>
        public static readonly float TurnBonusRate = 1.0F;

        /// <summary>
        /// 降参計算用
        /// </summary>
        /// <remarks>
        /// NOTE: defineでは循環参照のエラーが吐かれるためstaticを利用
        /// </remarks>
        public static readonly float SurrenderRate = 10.0F;

        /// <summary>
        /// MaxScoreのため
        /// </summary>
        /// <remarks>
        /// NOTE: defineでは循環参照が起こるためstaticを利用
        /// </remarks>
        public static readonly int MaxScore = 999999999;
    }
}
