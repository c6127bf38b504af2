/*
 * Sorts a player's carried-out loot into one list per loot type, keeping only loot marked as
 * dropped. Initialize must run first: AppendCarriedOutLoots returns without effect while the map
 * is still null.
 */
using System.Collections.Generic;

using Landetix.GameComponent.WarField.Model.Command;
using Landetix.Model.WarField.Loot;

namespace Landetix.GameComponent.WarField.Model.Player {

	/// <summary>
	/// 持ち出し戦利品を管理するClassです。
	/// </summary>
	public class CarriedOutLoot : GameBehaviour {

		/// <summary>
		/// 戦利品の種別毎のListのDictionary
		/// </summary>
		private Dictionary<uint, List<ILootModel>> droppedLootsMap;

		/// <summary>
		/// 初期化関数
		/// 持ち出し戦利品がListで渡されます。
		/// </summary>
		/// <param name="carriedOutLoots">持ち出し戦利品</param>
		public void Initialize(List<ILootModel> carriedOutLoots) {
			// Dictionaryを初期化
			this.droppedLootsMap = new Dictionary<uint, List<ILootModel>>();
			// Every loot type from the iterator gets an empty list up front, even when no loot is
			// passed. Later lookups can then index the map directly.
			System.Collections.IEnumerator lootTypeIterator = LootType.GetLootTypeIterator();
			while (lootTypeIterator.MoveNext()) {
				uint lootType = (uint)lootTypeIterator.Current;
				this.droppedLootsMap[lootType] = new List<ILootModel>();
			}
			if (carriedOutLoots == null) {
				return;
			}
			// Listを初期化
			carriedOutLoots.ForEach((ILootModel loot) => {
				if (loot.Dropped) {
					// The indexer has no fallback, so each dropped loot's class must map to a type
					// the iterator produced. A loot with Dropped false is ignored.
					this.droppedLootsMap[LootType.GetLootType(loot.GetType())].Add(loot);
				}
			});
		}

		/// <summary>
		/// 持ち出し戦利品を追加します。
		/// </summary>
		/// <param name="droppedLootsMap">追加する持ち出し戦利品</param>
		public void AppendCarriedOutLoots(Dictionary<uint, List<ILootModel>> droppedLootsMap) {
			// Data flows out of this object: its lists are added into the caller's dictionary, and
			// this object's own map is left as it is.
			Dictionary<uint, List<ILootModel>> currentDroppedLootsMap = this.droppedLootsMap;
			if (currentDroppedLootsMap == null) {
				return;
			}
			foreach (KeyValuePair<uint, List<ILootModel>> pair in currentDroppedLootsMap) {
				uint lootType = pair.Key;
				// Types with empty lists are skipped. Otherwise the caller gets a missing key
				// created before the copied items are appended.
				List<ILootModel> lootModels = new List<ILootModel>(pair.Value);
				if (lootModels.Count > 0) {
					if (!droppedLootsMap.ContainsKey(lootType)) {
						droppedLootsMap[lootType] = new List<ILootModel>();
					}
					droppedLootsMap[lootType].AddRange(lootModels);
				}
			}
		}
	}
}
