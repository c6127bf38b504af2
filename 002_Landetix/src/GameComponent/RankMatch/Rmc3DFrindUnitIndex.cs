namespace Landetix.GameComponent.RankMatch {
	/// <summary>
	/// ランクマッチシーンの対戦相手の3Dキャラクターインデックス
	/// </summary>
	public enum Rmc3DFrindUnitIndex {
		/// <summary>
		/// 左
		/// </summary>
		Left = 1,
		/// <summary>
		/// 右
		/// </summary>
		Right = 2,
	}
}
