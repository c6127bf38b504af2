using System.Collections.Generic;

using Landetix.Model;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.WarField.Model.Player {

	/// <summary>
	/// ジェムの使用を管理するクラスです。
	/// </summary>
	public class GemHandler : ModelBase {
		
		/// <summary>
		/// 最大コンティニュー回数
		/// </summary>
		public uint MaxContinueCount = 100;

		/// <summary>
		/// ジェムへの参照クラス
		/// </summary>
		private InventoryItemGem gem;

		/// <summary>
		/// ジェムへの参照プロパティ
		/// </summary>
		private InventoryItemGem Gem {
			// The gem item is fetched from the inventory model on first access and cached
			// afterwards.
			get {
				if (this.gem == null) {
					this.gem = InventoryModel.Gem();
				}
				return this.gem;
			}
		}

		/// <summary>
		/// 現在消費しているジェムの数
		/// </summary>
		public uint ConsumedGemAmount { get; private set; }

		/// <summary>
		/// 残りジェム数
		/// </summary>
		public uint CurrentGemAmount {
			get {
				// Unsigned subtraction: if consumption exceeds the held count the result wraps
				// around instead of going negative.
				return this.Gem.Count - this.ConsumedGemAmount;
			}
		}

		/// <summary>
		/// ラウンド延長に使用されるジェム数
		/// </summary>
		public uint RequiredGemAmountToExtendRound {
			// The cost of one round extension, fixed here and not read from master data.
			get {
				// ジェム消費数はマスターデータに定義されてないため、ハードコーディングを行う
				return 1;
			}
		}

		/// <summary>
		/// 回復に使用されるジェム数
		/// </summary>
		public uint RequiredGemAmountToRecoverEmptyLife {
			get {
				// ジェム消費数はマスターデータに定義されてないため、ハードコーディングを行う
				return 3;
			}
		}

		/// <summary>
		/// 初期化関数
		/// </summary>
		public void Initialize() {
			this.ConsumedGemAmount = 0;
		}

		/// <summary>
		/// ラウンド延長の処理を行います。
		/// </summary>
		public void ExtendRound() {
			// Only the consumed total is tracked here; the inventory gem count itself is never
			// lowered by this class.
			this.ConsumedGemAmount += this.RequiredGemAmountToExtendRound;
		}

		/// <summary>
		/// 回復の処理を行います
		/// </summary>
		public void RecoverEmptyLife() {
			this.ConsumedGemAmount += this.RequiredGemAmountToRecoverEmptyLife;
		}

		/// <summary>
		/// 残り使用可能コンティニュー回数の取得 
		/// </summary>
		/// <param name="currentContinueCount">現在のコンティニュー使用回数</param>
		/// <returns>残りのコンティニュー可能回数</returns>
		public uint GetRemainingContinueCount(uint currentContinueCount) {
			// Clamped at zero so the unsigned result cannot wrap; with a max of 100 and 120 used,
			// it returns 0.
			return (MaxContinueCount > currentContinueCount) ? MaxContinueCount - currentContinueCount : 0;
		}

		/// <summary>
		/// セーブデータを読み込む
		/// </summary>
		/// <param name="saveData">セーブ用データ</param>
		public void LoadSaveData(Dictionary<string, object> saveData) {
			// Throws when the key is missing or the stored value is not a valid unsigned integer.
			this.ConsumedGemAmount = uint.Parse(saveData["ConsumedGemCount"].ToString());
		}

		/// <summary>
		/// セーブ用データに変換する
		/// </summary>
		/// <returns>セーブ用データ</returns>
		public Dictionary<string, object> ToSaveData() {
			Dictionary<string, object> saveData = new Dictionary<string, object>();
			// The key must match the one LoadSaveData reads.
			saveData["ConsumedGemCount"] = this.ConsumedGemAmount;
			return saveData;
		}
	}
}
