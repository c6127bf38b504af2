/*
 * Runs one trait inheritance on an ITraitInheritanceModel that holds the chosen character, slot
 * and book. Callers set the character with SetBaseCharacter, then InheritedTraitSlotID, since the
 * model's slot setter needs the character, then TraitBookID, and then call Exec. Exec checks all
 * three, spends one book from the inventory, writes the book's trait into the slot, copies
 * inherited traits to UserModel for a favorite character, sends two logs and resets all
 * selections.
 */
using System;
namespace Landetix.Model.Character.TraitInheritance
{
	public class TraitInheritanceFacade
	{
		private ITraitInheritanceModel traitInheritanceModel;
		private UserCharacterModel baseCharacter;
		private UserCharacterBuilder userCharacterBuilder;
		private Landetix.Model.Inventory.TraitBookInventory traitBookInventory;
		private FavoriteCharacterDetectionModel favoriteCharacterDetectionModel;

		public TraitInheritanceFacade(ITraitInheritanceModel traitInheritanceModel)
		{
			// The model is assigned before Reset, because Reset writes TraitBookID and
			// BaseCharacter through it.
			TraitInheritanceModel = traitInheritanceModel;
			favoriteCharacterDetectionModel = new FavoriteCharacterDetectionModel();
			// Reset also creates the character builder and fetches the inventory that
			// SetBaseCharacter and Exec use.
			Reset();
		}

		public ITraitInheritanceModel TraitInheritanceModel
		{
			get
			{
				return traitInheritanceModel;
			}

			private set
			{
				traitInheritanceModel = value;
			}
		}

		public UserCharacterModel BaseCharacter
		{
			get
			{
				return baseCharacter;
			}
			private set
			{
				baseCharacter = value;
				// Forwarded to the model, whose setter clears the slot selection when the
				// character instance changes.
				TraitInheritanceModel.BaseCharacter = value;
			}
		}

		public uint? InheritedTraitSlotID
		{
			get
			{
				return TraitInheritanceModel.InheritedTraitSlotID;
			}
			set
			{
				TraitInheritanceModel.InheritedTraitSlotID = value;
			}
		}

		public uint? TraitBookID
		{
			get
			{
				return TraitInheritanceModel.TraitBookID;
			}
			set
			{
				TraitInheritanceModel.TraitBookID = value;
			}
		}

		public bool HasBaseCharacter
		{
			get
			{
				return (BaseCharacter != null);
			}
		}

		public bool HasInheritedTraitSlotID
		{
			get
			{
				return InheritedTraitSlotID.HasValue;
			}
		}

		public bool HasTraitBookID
		{
			get
			{
				return TraitBookID.HasValue;
			}
		}

		public bool IsBaseCharacterFavorite
		{
			get
			{
				if (BaseCharacter == null)
				{
					return false;
				}

				return favoriteCharacterDetectionModel.IsFavoriteCharacter(BaseCharacter);
			}
		}

		public bool IsAbleToInherit
		{
			get
			{
				// True exactly when Exec would pass its three checks.
				return HasBaseCharacter && HasInheritedTraitSlotID && HasTraitBookID;
			}
		}

		public Trait.ITrait TraitGoingToBeOverridden
		{
			get
			{
				// InheritedTraitSlotが頭の時点でOpenが保障されているので、TraitIDが見られればいい
				if(!HasInheritedTraitSlotID || !HasBaseCharacter) {
					return null;
				}

				// Rereads the slot from the character so the result follows its current TraitID;
				// an empty slot returns null.
				var inheritedTraitSlot = BaseCharacter.GetInheritedTraitSlotByID (InheritedTraitSlotID.Value);

				if (inheritedTraitSlot.TraitID == null)
				{
					return null;
				}

				return Trait.TraitModelBuilder.BuildTraitByTraitID (inheritedTraitSlot.TraitID.Value);
			}
		}

		public UserCharacterModel SetBaseCharacter(uint id)
		{
			if (BaseCharacter != null)
			{
				userCharacterBuilder.Remove (BaseCharacter);
			}

			// The model clears the slot ID when the character changes; the book ID is kept.
			BaseCharacter = userCharacterBuilder.BuildByID (id);

			return BaseCharacter;
		}

		public bool IsTraitInheritable(uint traitID)
		{
			// False when no base character is set or when the character's TraitModel already has
			// this trait.
			return TraitInheritanceModel.IsTraitInheritable (traitID);
		}

		public TraitInheritanceResult Exec()
		{
			// 準備の確認
			if(!HasBaseCharacter)
			{
				throw new Exception("Set base character first!");
			}

			if(!HasInheritedTraitSlotID)
			{
				throw new Exception("Specify inherited trait slot id!");
			}

			if(!HasTraitBookID)
			{
				throw new Exception("Specify trait book id!");
			}

			var result = new TraitInheritanceResult();

			result.BaseCharacterID = BaseCharacter.CharacterID;
			result.BaseCharacterRarity = BaseCharacter.Rarity;
			result.UsedTraitBookID = TraitBookID.Value;
			result.InheritedTraitSlotID = InheritedTraitSlotID.Value;

			// 変更前のIDを記録
			result.BeforeTraitID = TraitInheritanceModel.InheritedTraitSlot.TraitID;

			// 特性本の使用と減らす
			var traitBook = traitBookInventory.GetByElementID(TraitInheritanceModel.TraitBookID.Value);
			// Spends TraitBookNum books, which the model fixes at 1 whenever a book ID is set.
			traitBook.Decrease (TraitInheritanceModel.TraitBookNum.Value);

			// スロットに反映
			TraitInheritanceModel.InheritedTraitSlot.TraitID = TraitInheritanceModel.TraitID;

			// 変更後のIDを記録
			result.AfterTraitID = TraitInheritanceModel.InheritedTraitSlot.TraitID.Value;

			// お気に入りならUserDataにも反映
			if (IsBaseCharacterFavorite)
			{
				// Passes the character's inherited traits, read after the slot write above, to
				// UserModel.
				var userModel = ModelFacade.Get<UserModel>();

				userModel.SetInheritedTraits (traitInheritanceModel.BaseCharacter.GetInheritedTraits());
			}

			// ログ送信
			// 特性本使用ログ
			var useItemLog = new HadoopLogs.UseItemLog(
				Inventory.InventoryItemType.TraitBook.TypeID,
				TraitBookID.Value,
				HadoopLogs.UseItemLog.UsePurposeType.OBJ_TRAIT_INHERITANCE,
				TraitInheritanceModel.TraitBookNum.Value,
				0,
				0, // Flagは常に0
				0, // Flagは常に0
				traitBook.ItemData.ItemName,
				string.Empty,
				string.Empty,
				traitBook.ItemData.Rarity, // RarityとFlavorTextは廃れたから、とりあえず渡しとく。
				0
			);
			// The logged count is TraitBookNum, the same amount just taken from the inventory.
			useItemLog.Send();

			// 特性解放ログ
			var traitInheritanceLog = new HadoopLogs.TraitInheritanceLog(
				result.BaseCharacterID,
				result.BaseCharacterRarity,
				result.AfterTraitID,
				result.UsedTraitBookID
			);
			traitInheritanceLog.Send();

			// Reset builds a new character builder and clears BaseCharacter, slot and book, so the
			// next run needs all three set again.
			Reset();

			return result;
		}

		private void Reset()
		{
			this.userCharacterBuilder = new UserCharacterBuilder ();
			// TraitBookID is cleared first; setting BaseCharacter to null then clears the slot in
			// the model when a character was set.
			TraitBookID = null;
			BaseCharacter = null;
			traitBookInventory = Inventory.InventoryModel.GetInventory<Inventory.TraitBookInventory>();
		}
	}
}
