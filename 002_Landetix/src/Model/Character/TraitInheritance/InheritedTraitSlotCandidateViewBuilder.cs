/*
 * Builds InheritedTraitSlotCandidateViewModel objects from slots, pairing each slot with the trait
 * built from its TraitID, or with null when the slot is empty.
 */
using Landetix.Model.Character.Trait;
using System.Collections.Generic;

namespace Landetix.Model.Character.TraitInheritance
{
	public class InheritedTraitSlotCandidateViewBuilder
	{
		public InheritedTraitSlotCandidateViewModel BuildBySlot(IInheritedTraitSlot inheritedTraitSlot)
		{
			// Reuses the list path with a one-element list and returns its only entry.
			return BuildBySlots(new List<IInheritedTraitSlot> { inheritedTraitSlot })[0];
		}

		public IList<InheritedTraitSlotCandidateViewModel> BuildBySlots(IList<IInheritedTraitSlot> slots)
		{
			IList<InheritedTraitSlotCandidateViewModel> candidates = new List<InheritedTraitSlotCandidateViewModel>();

			foreach(var slot in slots)
			{
				ITrait trait = null;

				if(slot.TraitID != null)
				{
					trait = TraitModelBuilder.BuildTraitByTraitID((uint)slot.TraitID);
				}

				candidates.Add (new InheritedTraitSlotCandidateViewModel (slot, trait));
			}

			return candidates;
		}
	}
}
