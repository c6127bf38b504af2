using Landetix.Dao.MasterData;
using Landetix.Library;

namespace Landetix.Model.Battle {
	/// <summary>
	/// バトル中の特殊演出モデル
	/// </summary>
	public class BattleSpecialActionModel {
		/// <summary>
		/// 元となるマスターデータ
		/// </summary>
		private BattleSpecialActionMasterEntry battleSpecialActionMaster;
		
		//! 置換後のメッセージ
		private string replacedMessage;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public BattleSpecialActionModel(BattleSpecialActionMasterEntry battleSpecialActionMaster) {
			// The master entry is kept for the fixed fields; only the message is copied so
			// replacements never touch the shared master data.
			this.battleSpecialActionMaster = battleSpecialActionMaster;
			// Starts as the raw master text; each ReplaceMessage call works on the result of the
			// one before it, so placeholder substitutions build up.
			replacedMessage = this.battleSpecialActionMaster.Message;
		}
		
		/// <summary>
		/// ID取得
		/// </summary>
		public uint ID {
			get {
				return  this.battleSpecialActionMaster.ID;
			}
		}
		
		/// <summary>
		/// 特殊演出名を取得
		/// </summary>
		public string Name {
			get {
				return this.battleSpecialActionMaster.Name;
			}
		}
		
		/// <summary>
		/// 特殊演出テキストを取得
		/// </summary>
		public string Message {
			// Returns the text with all replacements applied so far, not the master's original
			// text.
			get {
				return replacedMessage;
			}
		}
		
		
		/// <summary>
		/// テキスト表示切り替えボタンを表示するかどうか
		/// </summary>
		public bool ShowMessage {
			get {
				return this.battleSpecialActionMaster.ShowMessage;
			}
		}
		
		/// <summary>
		/// 実行タイミングを取得
		/// </summary>
		/// <returns>
		/// 実行タイミング
		/// </returns>
		public uint InvokeTiming {
			get {
				return this.battleSpecialActionMaster.InvokeTiming;
			}
		}
		
		/// <summary>
		/// 特殊演出演出プレファブ名を取得
		/// </summary>
		public string PrefabName {
			get {
				return this.battleSpecialActionMaster.PrefabName;
			}
		}
		
		/// <summary>
		/// 文字列変換
		/// </summary>
		/// <returns>文字列</returns>
		public override string ToString() {
			// The message shown here is the replaced text, so the output changes after
			// ReplaceMessage calls.
			return string.Format("[BattleSpecialActionModel: ID={0}, Name={1}, Message={2}, ShowMessage={3}, InvokeTiming={4}, PrefabName={5}]",
			                     ID, Name, Message, ShowMessage, InvokeTiming, PrefabName);
		}

		/// <summary>
		/// 特殊演出のメッセージを置き換える
		/// </summary>
		/// <param name="oldValue">置き換え前文字列</param>
		/// <param name="newValue">置き換え後文字列</param>
		public void ReplaceMessage(string oldValue, string newValue) {
			// A null or empty message is left as it is, so calling this on an entry without text
			// does nothing.
			if (string.IsNullOrEmpty(this.Message)) {
				return;
			}

			// Every occurrence of oldValue is replaced, and later calls see earlier results, e.g.
			// replacing "{0}" then "{1}" fills both placeholders.
			this.replacedMessage = this.replacedMessage.Replace(oldValue, newValue);
		}	
	}
}
