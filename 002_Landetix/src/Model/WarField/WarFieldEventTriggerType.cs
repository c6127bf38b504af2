namespace Landetix.Model.WarField
{
	/// <summary>
	/// 戦場イベントの種類
	/// </summary>
	public enum WarFieldEventType
	{
		// 1xx: ゲームシステムイベント
		/// <summary>戦場開始</summary>
		Start = 101,

		/// <summary>戦場勝利</summary>
		Win = 102,

		/// <summary>戦場敗北</summary>
		Lose = 103,

		/// <summary>会話</summary>
		Talk = 104,


		// 2xx: 敵イベント
		/// <summary>敵の占拠スキル発動</summary>
		EnemyFieldSkill = 201,

		/// <summary>敵の出現</summary>
		EnemyAppear = 202,

		/// <summary>敵の消滅</summary>
		EnemyDisappear = 203,

		/// <summary>敵の行動パターン変更</summary>
		EnemyChangeMoveTactic = 204,

		// The war field's areas read these three; their numbers are chosen in their groups.
		SpawnReinforcementsOnTurnOffSpecialArea = 205,


		// 3xx: 戦闘イベント
		/// <summary>戦闘開始</summary>
		StartBattle = 301,

		/// <summary>戦闘勝利</summary>
		WinBattle = 302,

		/// <summary>戦闘敗北</summary>
		LoseBattle = 303,


		// 4xx: 特殊陣地イベント
		/// <summary>特殊陣地の出現</summary>
		AppearSpecialArea = 401,


		// 5xx: 陣地イベント
		/// <summary>陣地の所属変更</summary>
		ChangeSide = 501,

		Deception = 502,


		// 6xx: 回復イベント
		/// <summary>命値回復</summary>
		RecoverLife = 601,

		RecoverLifeOnSpecialArea = 602,

		// 7xx: 報酬イベント
		/// <summary>追加報酬の獲得</summary>
		GetLoot = 701,

		/// <summary>士気上昇</summary>
		GainMotivation = 702,

		/// <summary>ラウンド延長</summary>
		ExtendRound = 703
	}

	/// <summary>
	/// 天候
	/// </summary>
	public enum WeatherType : byte
	{
		/// <summary>
		/// Values start at 1, so 0 is not a weather.
		/// </summary>
		Sunny = 1,
		Cloudy,
		Rainy,
	}

	/// <summary>
	/// 戦場イベントの発動条件
	/// </summary>
	public enum WarFieldEventTriggerType : uint
	{
		/// <summary>
		/// Zero means the event has no trigger.
		/// </summary>
		Null = 0,
		ReachingArea = 1,
		ReachingAllArea = 2,
		ReachingAnyArea = 3
	}

	/// <summary>
	/// 戦場への入場に使うリソース
	/// </summary>
	public enum WarFieldEntranceResource :int
	{
		/// <summary>
		/// Values start at 1.
		/// </summary>
		Stamina=1,
		WarFieldTicket=2,
	}
}
