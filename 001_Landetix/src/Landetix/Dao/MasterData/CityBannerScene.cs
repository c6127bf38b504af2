using System.ComponentModel;

namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// Implicit values 0 to 6 follow declaration order, with None as 0 and the default; reordering
	/// changes every stored value.
	/// </summary>
	public enum CityBannerScene
	{
		/// <summary>
		/// シーンの遷移をしないボタン
		/// </summary>
		None,

		/// <summary>
		/// ガシャ
		/// </summary>
		Gacha,

		/// <summary>
		/// 本陣戦
		/// </summary>
		[Description( "本陣戦" )]
		WorldScenario,

		/// <summary>
		/// イベント戦
		/// </summary>
		[Description( "イベント戦" )]
		EventScenario,

		/// <summary>
		/// 増援戦
		/// </summary>
		[Description( "増援戦" )]
		ReinforcementScenario,

		/// <summary>
		/// 家康ガシャ
		/// </summary>
		[Description( "家康ガシャ" )]
		BeginnerGacha,

		/// <summary>
		/// 義弘ガシャ
		/// </summary>
		[Description( "義弘ガシャ" )]
		ReturnerGacha
	}
}
