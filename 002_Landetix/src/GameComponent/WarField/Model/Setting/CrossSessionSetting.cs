/*
 * Keeps war-field settings that must outlive a scene change by storing a single instance in
 * HeapManager under a fixed key. GetOrCreateSetting is the way callers reach it.
 */
using TeldaRel.Transaction;

namespace Landetix.GameComponent.WarField.Model.Setting
{
	/// <summary>
	/// 戦場でシーンを跨ぐときに引き継ぎたいAbstract的なGlobalなアレ
	/// </summary>
	public class CrossSessionSetting
	{
		/// <summary>
		/// キー
		/// </summary>
		private const string Key = ".WarField.Model.Setting.CrossSessionSetting";		
		
		/// <summary>
		/// 初期化
		/// </summary>
		public CrossSessionSetting()
		{
			// 初期値を設定
			this.EnableSkipBattle = false;
		}
	
		/// <summary>
		/// CrossSessionSettingを作成、または取得する
		/// </summary>
		/// <returns>CrossSessionSetting</returns>
		public static CrossSessionSetting GetOrCreateSetting() 
		{
			// If nothing is stored under the key, or the stored object is of another type, a new
			// instance with EnableSkipBattle false is created and added. Callers therefore always
			// get a usable object.
			var o = HeapManager.Get(Key);
			CrossSessionSetting crossSessionSetting = null;
			if (o != null)
			{
				// キャストできなかったら作る
				crossSessionSetting = o as CrossSessionSetting;	
			}
			
			if (crossSessionSetting == null)
			{
				crossSessionSetting = new CrossSessionSetting();	
				HeapManager.Add(Key, crossSessionSetting);
			}
			
		    return crossSessionSetting;
		}
		
		/// <summary>
		/// スキップを許可するか
		/// </summary>
		/// <value>スキップを許可するか</value>
		public bool EnableSkipBattle { get; set; }
	}
}
