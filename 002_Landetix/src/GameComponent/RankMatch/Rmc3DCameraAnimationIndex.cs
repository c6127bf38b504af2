namespace Landetix.GameComponent.RankMatch {
	/// <summary>
	/// ランクマッチカメラアニメーションIndex
	/// </summary>
	public enum Rmc3DCameraAnimationIndex {
		/// <summary>
		/// 初期状態
		/// </summary>
		Initial = 1,
		/// <summary>
		/// 相手出現時
		/// </summary>
		AppearUnit = 2,
		/// <summary>
		/// 選択中状態
		/// </summary>
		SelectUnit = 3,
		
		/// <summary>
		/// 戦闘開始（左）
		/// </summary>
		StartBattle_Left = 4,
		/// <summary>
		/// 戦闘開始（右）
		/// </summary>
		StartBattle_Right = 5,
	}
}
