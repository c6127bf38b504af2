/*
 * Builds the loot result view model from a LootModelList. It keeps only loot marked Dropped, sorts
 * it and adds each item to a LootsResultViewModel. That model splits the items by view type, so
 * each list inherits this sort order.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.Library.Resource;
using Landetix.Model.Inventory;
using Landetix.Model.WarField;
using Landetix.Model.WarField.Loot;
using TeldaRel.Transaction;

namespace Landetix.Model.WarFieldResult
{
	/// <summary>
	/// Lootビューモデルのビルダー
	/// </summary>
	public class LootsResultViewModelBuilder
	{
		public LootsResultViewModelBuilder ()
		{
		}

		/// <summary>
		/// LootModelListよりビルドする
		/// </summary>
		/// <param name="lootModelList">LootModelList</param>
		public LootsResultViewModel BuildByLootModelList (LootModelList lootModelList)
		{
			List<ILootModel> droppedLoots = new List<ILootModel> ();
			
			lootModelList.LootModels.ForEach (loot => {
				if (loot.Dropped) {
					droppedLoots.Add (loot);
				}
			});
			droppedLoots.Sort ((a, b) => {
				return Compare (a, b);
			});
			
			LootsResultViewModel result = new LootsResultViewModel ();
			droppedLoots.ForEach (loot => {
				result.Add (new LootResultViewModel (loot));	
			});

			return result;
		}
		
		public int Compare (ILootModel a, ILootModel b)
		{
			int ret = 0;
			
			// A higher Grade value sorts first: with a at grade 1 and b at grade 2, ret is 1, so b
			// comes before a. Equal grades fall back to ascending DropOrder. Ties on both return
			// 0, and List.Sort is not stable, so tied items have no fixed order.
			ret = (int)b.Grade - (int)a.Grade;
			if (ret != 0) {
				return ret;
			}
			ret = (int)(a.DropOrder - b.DropOrder);
			if (ret != 0) {
				return ret;
			}

			return ret;
		}
	}
}
