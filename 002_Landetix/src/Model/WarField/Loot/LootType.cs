namespace Landetix.Model.WarField.Loot
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using TeldaRel.Transaction;
	
	/// <summary>
	/// 報酬タイプコンテンツキー.
	/// 詳しくはLootModelBuilderを参照
	/// </summary>
	public class LootType
	{
		// 要素: 報酬コンテンツキー, 報酬モデルType
		static Dictionary<uint, Type> typeByLootType = new Dictionary<uint, Type>{
			// 報酬コンテンツキー 報酬コンテンツ種類
			{ 1u, typeof(CharacterLootModel) },   // キャラ
			{ 2u, typeof(TreasureLootModel) }, // 宝箱
		};
	
		// 要素: 報酬モデルType, 報酬コンテンツキー
		static Dictionary<Type, uint> lootTypeByType;
	
		public LootType ()
		{
		}
		
		/// <summary>
		/// Returns the type.
		/// </summary>
		/// <returns>The type.</returns>
		/// <param name="lootType">Loot type.</param>
		public static Type GetType(uint lootType) {
			// An unknown key yields null rather than throwing, so callers must check the result.
			if (!LootType.typeByLootType.ContainsKey(lootType)) {
				return null;
			}
			return LootType.typeByLootType[lootType];
		}
		
		/// <summary>
		/// Returns the type of the loot.
		/// </summary>
		/// <returns>The loot type.</returns>
		/// <param name="type">Type.</param>
		public static uint GetLootType(Type type) {
			// The reverse map is built lazily on first use from the forward table, so both stay in
			// step as long as the forward table is only changed before that first call.
			if(null == lootTypeByType) {
				lootTypeByType = new Dictionary<Type, uint>();
				foreach(var kv in typeByLootType) {
					lootTypeByType[kv.Value] = kv.Key;
				}
			}
			// A type not in the table maps to 0, which is never used as a key in the forward
			// table.
			if(!lootTypeByType.ContainsKey(type)){
				return 0u;
			}
			return LootType.lootTypeByType[type];
		}
		
		/// <summary>
		/// Returns the iterator (use for "foreach" phase)
		/// KeyValuePair:<報酬コンテンツID, 報酬コンテンツ>
		/// </summary>
		/// <returns>The iterator.</returns>
		public static IEnumerator GetIterator() {
			foreach(var kv in typeByLootType) {
				yield return kv;
			}
		}
		
		/// <summary>
		/// すべてのLootType.Keyを返す. （use for "foreach" phase)
		/// </summary>
		/// <returns>The loot type iterator.</returns>
		public static IEnumerator GetLootTypeIterator() {
			foreach(var kv in typeByLootType) {
				yield return kv.Key;
			}
		}
	}
}
