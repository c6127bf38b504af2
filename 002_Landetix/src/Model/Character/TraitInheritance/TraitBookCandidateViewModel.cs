/*
 * Presents one trait book as a selectable candidate by combining its TraitBookModel, its inventory
 * entry and its trait. IsSelectable is recomputed on every read from the current count and the
 * supplied function. The container sets IsSelected, and each set raises IsSelectedChanged.
 */
using System;
namespace Landetix.Model.Character.TraitInheritance
{
	using Landetix.Model.Character.Trait;
	using Landetix.Model.Inventory;

	public class TraitBookCandidateViewModel : ITraitBookCandidateViewModel
	{
		public event Action<ITraitBookCandidateViewModel> Tapped = viewModel => {};
		public event Action<ITraitBookCandidateViewModel, bool> IsSelectedChanged = (viewModel, isSelected) => {};

		private TraitBookModel traitBook;
		private InventoryItemTraitBook inventoryItemTraitBook;
		private ITrait trait;
		private bool isSelected;
		/// <summary>
		/// Called with trait.ID on every IsSelectable read, including the one made by ToString.
		/// </summary>
		private Func<uint, bool> isSelectableFunc;

		public TraitBookCandidateViewModel(TraitBookModel traitBook, InventoryItemTraitBook inventoryItemTraitBook, ITrait trait, Func<uint, bool> isSelectableFunc)
		{
			this.traitBook = traitBook;
			this.inventoryItemTraitBook = inventoryItemTraitBook;
			this.trait = trait;
			this.isSelectableFunc = isSelectableFunc;
		}

		public uint TraitBookID
		{
			get
			{
				return traitBook.ID;
			}
		}

		public string TraitBookName
		{
			get
			{
				return traitBook.Name;
			}
		}

		public uint TraitBookNum
		{
			get
			{
				// Read from the inventory entry on each access rather than stored, so it follows
				// that entry's current Count.
				return inventoryItemTraitBook.Count;
			}
		}

		public uint TraitBookCategoryID
		{
			get
			{
				return traitBook.CategoryID;
			}
		}

		/// <summary>
		/// The trait getters read trait without a null check; the builder passes the trait it built
		/// from the book's TraitID.
		/// </summary>
		public uint TraitID
		{
			get
			{
				return trait.ID;
			}
		}

		public string TraitName
		{
			get
			{
				return trait.Name;
			}
		}

		public string TraitDescription
		{
			get
			{
				return trait.Description;
			}
		}

		public bool IsSelected
		{
			get
			{
				return isSelected;
			}
			set
			{
				SetSelected(value);
			}
		}

		public bool IsSelectable
		{
			get
			{
				// 所有数がゼロの場合は選択不可.
				bool hasTraitBook = (inventoryItemTraitBook.Count >= 1U);

				// 渡されたFuncによって結果が変わる
				bool isSelectableTrait = isSelectableFunc.Invoke (trait.ID);

				// Example: a count of 2 with a function that returns false gives false, and a
				// count of 0 gives false whatever the function returns. The function is invoked in
				// both cases.
				return (hasTraitBook && isSelectableTrait);
			}
		}

		public void OnTapped()
		{
			Tapped(this);
		}

		public override string ToString()
		{
			return string.Format("[TraitBookCandidateViewModel: TraitBookID={0}, TraitBookName={1}, TraitID={2}, TraitName={3}, TraitDescription={4}, IsSelected={5}, IsSelectable={6}]", TraitBookID, TraitBookName, TraitID, TraitName, TraitDescription, IsSelected, IsSelectable);
		}

		private void SetSelected(bool isSelected)
		{
			this.isSelected = isSelected;
			IsSelectedChanged(this, this.isSelected);
		}
	}
}
