using System.Collections.Generic;

namespace Landetix.Model.Item
{
	/// <summary>
	/// ギフトモデルを纏めるモデルインターフェイス
	/// </summary>
	public interface IGiftBundleModel
	{
		/// <summary>
		/// ギフトモデルをリスト形式で取得
		/// </summary>
		List<AbstractGiftModel> GetGiftList();

		/// <summary>
		/// すべてのギフトモデルに配布の命令を出す
		/// </summary>
		void Give();

		/// <summary>
		/// ギフトモデルのリストの先頭を取得
		/// </summary>
		AbstractGiftModel GetFirstGiftModel();
	}
}
