/*
 * Wraps an inherited slot and its prebuilt trait for a candidate list. Slot fields are read
 * through on each access, and the trait text is null when the slot is empty. The container listens
 * to Tapped, which OnTapped raises, and writes IsSelected, which raises IsSelectedChanged.
 */
using System;

namespace Landetix.Model.Character.TraitInheritance
{
	using System;
	using Landetix.Model.Character.Trait;

	public class InheritedTraitSlotCandidateViewModel : IInheritedTraitSlotCandidateViewModel
	{
		/// <summary>
		/// The empty default handlers let both events be raised when nothing has subscribed.
		/// </summary>
		public event Action<IInheritedTraitSlotCandidateViewModel> Tapped = viewModel => {};
		public event Action<IInheritedTraitSlotCandidateViewModel, bool> IsSelectedChanged = (viewModel, isSelected) => {};

		private IInheritedTraitSlot inheritedTraitSlot;
		private ITrait trait;
		private bool isSelected;

		public InheritedTraitSlotCandidateViewModel(IInheritedTraitSlot inheritedTraitSlot, ITrait trait)
		{
			this.inheritedTraitSlot = inheritedTraitSlot;
			this.trait = trait;
		}

		public uint SlotID
		{
			get
			{
				return inheritedTraitSlot.SlotID;
			}
		}

		public uint? TraitID
		{
			get
			{
				return inheritedTraitSlot.TraitID;
			}
		}

		public bool IsOpened
		{
			get
			{
				return inheritedTraitSlot.IsOpened;
			}
		}

		public String OpenCondition
		{
			get
			{
				return inheritedTraitSlot.OpenCondition;
			}
		}

		public string TraitName
		{
			get
			{
				// 特性未装着の場合がnullが入る.
				if(trait != null)
				{
					return trait.Name;
				}
				else
				{
					return null;
				}
			}
		}

		public string TraitDescription
		{
			get
			{
				if(trait != null)
				{
					return trait.Description;
				}
				else
				{
					return null;
				}
			}
		}

		public string TraitTypeString
		{
			get
			{
				// trait is null for an empty slot, so null is returned there.
				if(trait != null)
				{
					// The key is "trait_type." followed by the TraitType enum name, or by its
					// number if the value has no name.
					return TeldaRel.Localize.Text.Get(String.Format("trait_type.{0}", trait.TraitType));
				}
				else
				{
					return null;
				}
			}
		}

		public bool IsSelected
		{
			get
			{
				return isSelected;
			}
			// Every set raises IsSelectedChanged, even when the value does not change.
			set
			{
				SetSelected(value);
			}
		}

		public bool IsSelectable
		{
			get
			{
				// Openされていない場合は解放できない。ので, Openそのものだけチェック
				return inheritedTraitSlot.IsOpened;
			}
		}

		/// <summary>
		/// Nothing here checks selectability; the container ignores taps on unopened slots.
		/// </summary>
		public void OnTapped ()
		{
			Tapped(this);
		}

		private void SetSelected (bool isSelected)
		{
			this.isSelected = isSelected;
			IsSelectedChanged(this, this.isSelected);
		}
	}
}
