/*
 * Wraps a loot result view model so it can be used wherever an IItem is expected. It is used for
 * icons, names and sounds in the loot reveal. Every property reads straight through to the wrapped
 * model at call time, so nothing is cached.
 */
using static Landetix.Dao.MasterData.LootMasterEntry;
using Landetix.Model.Inventory;

namespace Landetix.Model.WarFieldResult
{
	public class LootResultItemModel : IItem
	{
		private ILootResultViewModel lootResultViewModel;

		public ILootResultViewModel LootResultViewModel
		{
			get
			{
				return lootResultViewModel;
			}
		}

		public InventoryItemType ItemType
		{
			get
			{
				return lootResultViewModel.ItemType;
			}
		}

		public string ItemTypeString
		{
			get
			{
				return lootResultViewModel.ItemTypeString;
			}
		}

		public uint ElementID
		{
			get
			{
				// Character loot is identified by its character ID, and all other loot by its own
				// ID.
				if (ItemType == InventoryItemType.Character)
				{
					return CharacterID;
				}
				return lootResultViewModel.ID;
			}
		}

		public string ItemName
		{
			get
			{
				return lootResultViewModel.Name;
			}
		}

		public string Description
		{
			get
			{
				return lootResultViewModel.Description;
			}
		}

		public uint Rarity
		{
			get
			{
				return lootResultViewModel.Rarity;
			}
		}

		public string ThumbnailImagePath
		{
			get
			{
				return lootResultViewModel.ThumbnailImagePath;
			}
		}

		public string IconImagePath
		{
			get
			{
				return lootResultViewModel.ThumbnailImagePath;
			}
		}

		public uint Amount
		{
			get
			{
				return lootResultViewModel.Amount;
			}
		}

		public LootViewType ViewType
		{
			get
			{
				return lootResultViewModel.ViewType;
			}
		}

		public uint CharacterID
		{
			get
			{
				return lootResultViewModel.CharacterID;
			}
		}

		public LootGrade Grade
		{
			get
			{
				return lootResultViewModel.Grade;
			}
		}

		public LootResultItemModel(ILootResultViewModel lootResultViewModel)
		{
			// Stored as given; with null, every property access throws NullReferenceException.
			this.lootResultViewModel = lootResultViewModel;
		}
	}
}
