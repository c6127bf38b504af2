using System.Collections.Generic;

namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// カットシーンのショットデータのインターフェイス
	/// </summary>
	public interface ICutSceneShotMaster
	{
		/// <summary>
		/// 指定のリスト内のIDに合致する Entry の一覧を返す
		/// </summary>
		/// <param name="ids">ID の配列</param>
		/// <returns>Entry の一覧</returns>
		List<ICutSceneShotMasterEntry> FindAllByIDs( List<uint> ids );


		/// <summary>
		/// 指定のリスト内のCutSceneIDに合致する Entry の一覧を返す
		/// </summary>
		/// <param name="cutSceneIds">cutSceneID の配列</param>
		/// <returns>Entry の一覧</returns>
		List<ICutSceneShotMasterEntry> FindAllByCutSceneIDs( List<uint> cutSceneIds );


		/// <summary>
		/// 指定のカットシーンIDのデータを検索し、データ定義済みの順番に並び変え返す
		/// </summary>
		/// <param name="cutSceneID">カットシーンのID。数字。</param>
		/// <returns>EntryのLit</returns>
		List<ICutSceneShotMasterEntry> FindByCutSceneID( uint cutSceneID );


		/// <summary>
		/// CutSceneIDとCutSceneShotMasterEntryのリストを保持するインスタンスを作成する。
		/// </summary>
		/// <param name="cutSceneID">カットシーンのID。数字。</param>
		/// <returns>CutSceneIDとCutSceneShotMasterEntryのリストを保持するインスタンス</returns>
		ICutSceneShotMasterList FindMasterListByCutSceneID( uint cutSceneID );
		/// <summary>
		/// Takes several cut-scene IDs but returns a single ICutSceneShotMasterList, so entries for
		/// all of them share one holder and its maps.
		/// </summary>
		ICutSceneShotMasterList FindMasterListByCutSceneIDs( List<uint> cutSceneIds );

	}
}
