/*
 * Builds TraitBookCandidateViewModel objects by joining a trait book, its TraitBookInventory entry
 * and the book's trait. The isSelectableFunc is passed unchanged to every candidate.
 */
using System.Collections.Generic;

namespace Landetix.Model.Character.TraitInheritance
{
	using Landetix.Model.Inventory;
	using Landetix.Model.Character.Trait;

	public class TraitBookCandidateViewBuilder
	{
		public TraitBookCandidateViewModel BuildByTraitBookID(uint traitBookID, System.Func<uint, bool> isSelectableFunc)
		{
			var traitBook = new TraitBookBuilder().BuildByID(traitBookID);

			// 所持数0でも取る
			var traitBookInventory = InventoryModel.GetInventory<TraitBookInventory>();
			var inventoryItemTraitBook = traitBookInventory.GetByElementID(traitBookID);

			// The trait is built from the book's TraitID, and the candidate's IsSelectable later
			// passes that trait's ID to isSelectableFunc.
			var trait = TraitModelBuilder.BuildTraitByTraitID(traitBook.TraitID);

			return new TraitBookCandidateViewModel(traitBook, inventoryItemTraitBook, trait, isSelectableFunc);
		}

		// 現在は所持している特性本のみ.
		public IList<TraitBookCandidateViewModel> BuildAll(System.Func<uint, bool> isSelectableFunc)
		{
			IList<TraitBookCandidateViewModel> candidates = new List<TraitBookCandidateViewModel>();

			var traitBookBuilder = new TraitBookBuilder();
			var traitBookInventory = InventoryModel.GetInventory<TraitBookInventory>();

			foreach(var itemTraitBook in traitBookInventory.Items)
			{
				// 0個アイテムは除去しておく。
				if(itemTraitBook.Count == 0)
				{
					global::Debug.LogWarning(string.Format("Purged count 0 item: {0}", itemTraitBook.ItemData.ItemName));
					continue;
				}

				// The item's ElementID serves as the trait book ID, the same key that
				// BuildByTraitBookID looks up.
				var traitBook = traitBookBuilder.BuildByID(itemTraitBook.ItemData.ElementID);
				var trait = TraitModelBuilder.BuildTraitByTraitID(traitBook.TraitID);

				// Each Items entry is cast to InventoryItemTraitBook, so an entry of another type
				// throws InvalidCastException.
				candidates.Add(new TraitBookCandidateViewModel(traitBook, (InventoryItemTraitBook)itemTraitBook, trait, isSelectableFunc));
			}

			return candidates;
		}
	}
}
