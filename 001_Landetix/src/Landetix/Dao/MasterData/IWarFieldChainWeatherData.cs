using System.Collections.Generic;

namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// 戦場天候テーブル
	/// </summary>
	public interface IWarFieldChainWeatherData
	{
		/// <summary>
		/// 天候グループ
		/// </summary>
		uint WeatherGroup { get; }

		/// <summary>
		/// マップグループ
		/// </summary>
		uint MapGroup { get; }

		/// <summary>
		/// 天候
		/// </summary>
		byte Weather { get; }

		/// <summary>
		/// 天候状態（天候、遷移確率）親キーで天候、子キーで遷移確率
		/// </summary>
		Dictionary<byte, uint> TransitionWeightMap { get; }
	}
}
