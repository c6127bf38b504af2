using System.Collections.Generic;

namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// カットシーンのショットのエントリのインターフェイス
	/// </summary>
	public interface ICutSceneShotMasterEntry
	{
		/// <summary>
		/// カットシーンのID
		/// </summary>
		uint CutSceneID { get; }

		/// <summary>
		/// カットシーンで使用する部品の再生順
		/// </summary>
		uint PlayOrder { get; }

		/// <summary>
		/// カットシーンで使用する部品ID
		/// </summary>
		uint PartID { get; }

		/// <summary>
		/// 再生するモーションのID
		/// </summary>
		uint ActionID { get; }

		/// <summary>
		/// 遅延時間（ビート単位）
		/// </summary>
		uint PartDelay { get; }

		/// <summary>
		/// 配置情報
		/// </summary>
		Dictionary<uint, Dictionary<string, object>> Setting { get; }

		/// <summary>
		/// Every class already inherits ToString from object, so this member adds no requirement an
		/// implementer must meet.
		/// </summary>
		string ToString();
	}
}
