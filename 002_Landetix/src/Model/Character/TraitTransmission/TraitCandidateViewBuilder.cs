/*
 * Turns a list of traits into candidate view models. Each trait that names a trait book is paired
 * with the matching item from the trait book inventory, which is fetched once in the constructor.
 * The output keeps the order and length of the input.
 */
using System.Collections.Generic;
using Landetix.Model.Character.Trait;
using Landetix.Model.Inventory;

namespace Landetix.Model.Character.TraitTransmission
{
	public class TraitCandidateViewBuilder
	{
		private TraitBookInventory traitBookInventory;

		public TraitCandidateViewBuilder ()
		{
			traitBookInventory = InventoryModel.GetInventory<TraitBookInventory> ();
		}

		public IList<TraitCandidateViewModel> BuildByTraits (IList<ITrait> traits)
		{
			IList<TraitCandidateViewModel> traitCandidateViewModels = new List<TraitCandidateViewModel> ();
			foreach (var trait in traits) {
				// Traits with a book ID get their inventory item; traits without one get a null
				// item, so the view shows no book.
				if (trait != null && trait.TraitBookID != null) {
					var traitBookInventoryItem = traitBookInventory.GetByElementID (trait.TraitBookID.Value);
					var traitCandidateViewModel = new TraitCandidateViewModel (trait, traitBookInventoryItem);
					traitCandidateViewModels.Add (traitCandidateViewModel);
					continue;
				}
				if (trait != null) {
					var traitCandidateViewModel = new TraitCandidateViewModel (trait, null);
					traitCandidateViewModels.Add (traitCandidateViewModel);
					continue;
				}
				// A null trait yields a null entry, so positions stay aligned with the input list.
				traitCandidateViewModels.Add (null);
			}
			return traitCandidateViewModels;
		}
	}
}
