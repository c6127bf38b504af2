using System.Collections.Generic;

namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// カットシーンのショットのリストのインターフェイス
	/// </summary>
	public interface ICutSceneShotMasterList
	{
		/// <summary>
		/// このインスタンスが持っているリスト
		/// </summary>
		List<ICutSceneShotMasterEntry> List { get; }

		/// <summary>
		/// このインスタンスが持っているキャラクターIDの一覧
		/// </summary>
		HashSet<uint> CutScenePartIDMap { get; }

		/// <summary>
		/// 再生順で部品IDでグループ化されたEntry
		/// </summary>
		Dictionary<uint, Dictionary<uint, Dictionary<uint, List<ICutSceneShotMasterEntry>>>> ByCutSceneIDAndPlayOrderAndPartID { get; }
	}
}
