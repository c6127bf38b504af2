/*
 * Holds the selection for one trait inheritance: a base character, an inherited slot checked
 * against that character, and a trait book whose model and trait are built at once through two
 * injected functions. The slot must be set after the character, and replacing the character drops
 * the slot. The book can be set independently of both.
 */
using System;
namespace Landetix.Model.Character.TraitInheritance
{
	using Landetix.Model.Character.Trait;

	public class TraitInheritanceModel : ITraitInheritanceModel
	{
		private UserCharacterModel baseCharacter;
		private uint? inheritedTraitSlotID;
		private uint? traitBookID;
		/// <summary>
		/// TraitInheritanceBuilder passes TraitBookBuilder.BuildByID and
		/// TraitModelBuilder.BuildTraitByTraitID for these two lookups.
		/// </summary>
		private Func<uint, TraitBookModel> traitBookBuilder;
		private Func<uint, ITrait> traitBuilder;
		private TraitBookModel traitBook;
		private ITrait trait;
		private IInheritedTraitSlot inheritedTraitSlot;

		public TraitInheritanceModel(Func<uint, TraitBookModel> traitBookBuilder, Func<uint, ITrait> traitBuilder)
		{
			this.traitBookBuilder = traitBookBuilder;
			this.traitBuilder = traitBuilder;
		}

		public UserCharacterModel BaseCharacter
		{
			get
			{
				return baseCharacter;
			}

			set
			{
				// A new character clears the slot, which belongs to the previous one; the book is
				// kept.
				if (!ReferenceEquals(baseCharacter, value))
				{
					this.inheritedTraitSlotID = null;
					this.inheritedTraitSlot = null;
				}
				baseCharacter = value;
			}
		}

		public uint? InheritedTraitSlotID
		{
			get
			{
				return inheritedTraitSlotID;
			}

			set
			{
				// null値はOk
				if (value == null)
				{
					this.inheritedTraitSlotID = null;
					this.inheritedTraitSlot = null;
					return;
				}

				// BaseCharacterがnullならError
				if (BaseCharacter == null)
				{
					throw new Exception("Specify BaseCharacter first!");
				}

				// 特性スロットが見つからなければError
				IInheritedTraitSlot inheritedTraitSlot = null;
				// If several slots share the ID, the last match wins.
				foreach (var slot in BaseCharacter.InheritedTraitSlots)
				{
					if (slot.SlotID == value.Value)
					{
						inheritedTraitSlot = slot;
					}
				}

				if (inheritedTraitSlot == null)
				{
					throw new Exception(string.Format("Slot: {0} was not found!", value.Value));
				}

				// スロットが開いていなかったらError
				if (!inheritedTraitSlot.IsOpened)
				{
					throw new Exception(string.Format("Slot: {0} is not opened yet!", value.Value));
				}

				// すべて通過したら、値を保存
				this.inheritedTraitSlotID = value;
				this.inheritedTraitSlot = inheritedTraitSlot;
			}
		}

		public uint? TraitBookID
		{
			get
			{
				return traitBookID;
			}

			set
			{
				traitBookID = value;

				if (traitBookID != null)
				{
					// The book and its trait are built on every set, so the name and trait getters
					// below read these cached objects.
					traitBook = traitBookBuilder(traitBookID.Value);
					trait = traitBuilder(traitBook.TraitID);
				}
				else
				{
					traitBook = null;
					trait = null;
				}
			}
		}

		public string TraitBookName
		{
			get
			{
				// id未設定の場合はnull値を返す。
				if (TraitBookID == null)
				{
					return null;
				}

				return traitBook.Name;
			}
		}

		public uint? TraitBookNum
		{
			get {
				if (TraitBookID == null)
				{
					return null;
				}

				// Fixed at one book per inheritance; the facade decreases the inventory and logs
				// by this amount.
				return 1U;
			}
		}

		public string TraitBookTraitName
		{
			get
			{
				if (TraitBookID == null)
				{
					return null;
				}

				return trait.Name;
			}
		}

		public uint? TraitID
		{
			get
			{
				if (TraitBookID == null)
				{
					return null;
				}

				// Taken from the book's TraitID, the same ID the cached trait was built from.
				return traitBook.TraitID;
			}
		}

		public IInheritedTraitSlot InheritedTraitSlot
		{
			get
			{
				return inheritedTraitSlot;
			}
		}

		public bool IsTraitInheritable(uint traitID)
		{
			return (BaseCharacter != null && !BaseCharacter.TraitModel.HasTrait(traitID));
		}
	}
}
