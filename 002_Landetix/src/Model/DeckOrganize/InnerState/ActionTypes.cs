namespace Landetix.Model.DeckOrganize.InnerState
{
	/// <summary>
	/// アクションのタイプ
	/// </summary>
	public enum ActionTypes : uint
	{
		/// <summary>武将交代画面に遷移</summary>
		SwitchToSwapScene = 0,

		/// <summary>武将詳細画面に遷移</summary>
		SwitchToCharacterDetailScene = 1,

		/// <summary>自動編成</summary>
		SwitchToAutoOrganize = 2,

		/// <summary>部隊変更実行</summary>
		DeckCharacterSwap = 3,
	}
}
