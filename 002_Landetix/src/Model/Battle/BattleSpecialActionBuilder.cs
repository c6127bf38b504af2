/*
 * Builds BattleSpecialActionModel instances from special-action master data, either from an entry
 * the caller already has or by looking an entry up by ID. Both paths end in BuildByMaster, so a
 * missing entry gives null instead of an exception.
 */
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;

namespace Landetix.Model.Battle
{
	/// <summary>
	/// バトル中の特殊演出モデルを生成するクラス
	/// </summary>
	public class BattleSpecialActionBuilder
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public BattleSpecialActionBuilder()
		{
		}
		
		/// <summary>
		/// マスターデータから特殊演出モデルを生成
		/// </summary>
		/// <param name="battleSpecialActionMaster">特殊演出演出マスターデータ</param>
		/// <returns>特殊演出モデル</returns>
		public BattleSpecialActionModel BuildByMaster(BattleSpecialActionMasterEntry battleSpecialActionMaster) {
			if (battleSpecialActionMaster == null) {
				return null;
			}
			return new BattleSpecialActionModel(battleSpecialActionMaster);
		}
	
		/// <summary>
		/// マスターデータから特殊演出モデルを生成
		/// </summary>
		/// <param name="id">ID</param>
		/// <returns>特殊演出モデル</returns>
		public BattleSpecialActionModel BuildByID(uint id)
		{
			// The master table is fetched from HeapManager using the full name of its type as the
			// key, and the cast expects that object to be stored there already.
			var specialActionMaster = (BattleSpecialActionMaster)HeapManager.Get(typeof(BattleSpecialActionMaster).ToString());
			var matchingCondition = specialActionMaster.GetEntry (id.ToString ()) as BattleSpecialActionMasterEntry;
			
			// A missing ID is only logged. The null entry then goes on to BuildByMaster, which
			// returns null, so callers must check the result.
			if (matchingCondition == null) {
				Debug.LogError(string.Format("BattleSpecialActionMasterEntry not found! id={0}", id));
			}
			return BuildByMaster(matchingCondition);
		}
	}
}
