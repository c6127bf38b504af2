/*
 * Wraps one trait and its optional trait book inventory item for display. It exposes trait fields,
 * a localized type label and the owned book count, and raises events when tapped or when its
 * selection is set. TraitCandidatesViewModel listens to Tapped and drives IsSelected from outside.
 */
using System;
using Landetix.Model.Character.Trait;
using TeldaRel.Localize;
using Landetix.Model.Inventory;

namespace Landetix.Model.Character.TraitTransmission
{
	public class TraitCandidateViewModel : ITraitCandidateViewModel
	{
		private ITrait trait;
		private InventoryItemTraitBook traitBookInventoryItem;
		private bool isSelected;

		/// <summary>
		/// Both events start with empty handlers, so raising them needs no null check.
		/// </summary>
		public event Action<ITraitCandidateViewModel> Tapped = (ITraitCandidateViewModel a) => {};
		public event Action<ITraitCandidateViewModel, bool> IsSelectedChanged = (ITraitCandidateViewModel a, bool b) => {};

		public TraitCandidateViewModel (ITrait trait, InventoryItemTraitBook traitBookInventoryItem)
		{
			this.trait = trait;
			this.traitBookInventoryItem = traitBookInventoryItem;
		}

		public uint TraitID { get { return trait.ID; } }

		public string TraitName { get { return trait.Name; } }

		public string TraitDescription { get { return trait.Description; } }

		/// <summary>
		/// The localization key is trait_type.{TraitType}, with .not_inheritable appended for
		/// traits that cannot be inherited. For example, an inheritable trait of type T uses
		/// trait_type.T.
		/// </summary>
		public string TraitTypeString { get { return Text.Get (string.Format ("trait_type.{0}" + (trait.IsInheritable ? string.Empty : ".not_inheritable"), trait.TraitType)); } }

		public uint? TransmissionMoney { get { return trait.TransmissionMoney; } }

		/// <summary>
		/// With no book item, the name is empty and the count below is 0.
		/// </summary>
		public string TraitBookName { get { return traitBookInventoryItem == null ? string.Empty : traitBookInventoryItem.ItemData.ItemName; } }

		public uint TraitBookNum { get { return traitBookInventoryItem == null ? 0 : traitBookInventoryItem.Count; } }

		public bool IsSelected { get { return this.isSelected; } set { SetSelected (value); } }

		public bool IsSelectable { get { return trait.IsInheritable; } }

		public void OnTapped ()
		{
			Tapped (this);
		}

		/// <summary>
		/// Raises IsSelectedChanged on every assignment, even when the value does not change.
		/// </summary>
		private void SetSelected (bool isSelected)
		{
			this.isSelected = isSelected;
			IsSelectedChanged (this, this.isSelected);
		}
	}
}
