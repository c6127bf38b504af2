/*
 * Groups a result's dropped loot into five display lists and wraps each loot item for display.
 * LootResultViewModel maps the loot's drop type to a LootViewType when constructed, using the loot
 * type as well for normal drops. LootsResultViewModel.Add then puts the wrapper into the matching
 * list, and each list keeps the order of the Add calls. Item fields are read from the gift on each
 * access. ToString writes all five lists under labels for logging.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.Library.Resource;
using Landetix.Model.Inventory;
using Landetix.Model.Item;
using Landetix.Model.WarField;
using Landetix.Model.WarField.Loot;
using TeldaRel.Transaction;

namespace Landetix.Model.WarFieldResult
{
	/// <summary>
	/// 戦利品のViewModel
	/// </summary>
	public class LootsResultViewModel
	{
		private List<ILootResultViewModel> captureLootsViewModel;
		private List<ILootResultViewModel> dropLootsViewModel;
		private List<ILootResultViewModel> clearLootsViewModel;
		private List<ILootResultViewModel> evaluationLootsViewModel;
		private List<ILootResultViewModel> luckBonusLootsViewModel;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LootsResultViewModel ()
		{
			captureLootsViewModel = new List<ILootResultViewModel> ();
			dropLootsViewModel = new List<ILootResultViewModel> ();
			clearLootsViewModel = new List<ILootResultViewModel> ();
			evaluationLootsViewModel = new List<ILootResultViewModel> ();
			luckBonusLootsViewModel = new List<ILootResultViewModel> ();
		}
		
		public List<ILootResultViewModel> CaptureLootsViewModel {
			get{ return captureLootsViewModel; }
		}

		public List<ILootResultViewModel> DropLootsViewModel {
			get{ return dropLootsViewModel; }
		}

		public List<ILootResultViewModel> ClearLootsViewModel {
			get{ return clearLootsViewModel; }
		}

		public List<ILootResultViewModel> EvaluationLootsViewModel {
			get{ return evaluationLootsViewModel; }
		}

		public List<ILootResultViewModel> LuckBonusLootsViewModel {
			get{ return luckBonusLootsViewModel; }
		}

		public void Add (ILootResultViewModel lootResultViewModel)
		{
			// Each view type goes to exactly one list, and any other value throws, so a new
			// LootViewType needs its own case here.
			switch (lootResultViewModel.ViewType) {
				case LootViewType.Capture:
					captureLootsViewModel.Add (lootResultViewModel);
					break;
				case LootViewType.Drop:
					dropLootsViewModel.Add (lootResultViewModel);
					break;
				case LootViewType.Clear:
					clearLootsViewModel.Add (lootResultViewModel);
					break;
				case LootViewType.Evaluation:
					evaluationLootsViewModel.Add (lootResultViewModel);
					break;
				case LootViewType.LuckBonus:
					luckBonusLootsViewModel.Add (lootResultViewModel);
					break;
				default:
					throw new Exception ("ViewType is invalid:" + lootResultViewModel.ViewType);
			}
		}

		public override string ToString ()
		{
			// Each label is written even when its list is empty, and entries follow it with no
			// separator.
			string captureLootsViewModelString = "捕縛Loot:";
			captureLootsViewModel.ForEach (lootViewModel => {
				captureLootsViewModelString += lootViewModel.ToString ();
			});

			string dropString = "ドロップLoot:";
			dropLootsViewModel.ForEach (lootViewModel => {
				dropString += lootViewModel.ToString ();
			});

			string clearString = "クリアLoot:";
			clearLootsViewModel.ForEach (lootViewModel => {
				clearString += lootViewModel.ToString ();
			});

			string evaluationString = "評価S Loot:";
			evaluationLootsViewModel.ForEach (lootViewModel => {
				evaluationString += lootViewModel.ToString ();
			});

			string luckString = "ラックボーナスLoot:";
			luckBonusLootsViewModel.ForEach (lootViewModel => {
				luckString += lootViewModel.ToString ();
			});

			return captureLootsViewModelString + dropString + clearString + evaluationString + luckString;
		}
	}

	/// <summary>
	/// Lootのビューモデル
	/// </summary>
	public class LootResultViewModel : ILootResultViewModel
	{
		private ILootModel loot;
		private AbstractGiftModel gift;
		private LootViewType viewType;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LootResultViewModel (ILootModel loot)
		{
			this.loot = loot;
			// Normal drops split by loot type into Capture or Drop, and any other loot type
			// throws. The other drop types map directly. A drop type matched by no case leaves
			// viewType at the default value of LootViewType.
			switch (this.loot.DropType) {
				case UserLootDataEntry.LootDropType.Normal:
					if (this.loot.Type == LootMasterEntry.LootType.Capture) {
						this.viewType = LootViewType.Capture;
					} else if (this.loot.Type == LootMasterEntry.LootType.Drop) {
						this.viewType = LootViewType.Drop;
					} else {
						throw new Exception ("LootType is invalid:" + this.loot.Type);
					}
					break;
				case UserLootDataEntry.LootDropType.Clear:
					this.viewType = LootViewType.Clear;
					break;
				case UserLootDataEntry.LootDropType.Evaluation:
					this.viewType = LootViewType.Evaluation;
					break;
				case UserLootDataEntry.LootDropType.LuckBonus:
					this.viewType = LootViewType.LuckBonus;
					break;
			}
			// The gift is taken from the loot once here, and every later accessor reads this
			// reference.
			gift = this.loot.Gift;
		}

		public ILootModel LootModel {
			get { return this.loot; }
		}

		public AbstractGiftModel GiftModel {
			get{ return this.gift; }
		}

		public LootViewType ViewType {
			get{ return this.viewType; }
		}

		public string Name {
			get{ return this.gift.ItemModel.ItemName; }
		}

		public string Description {
			get{ return this.gift.ItemModel.Description; }
		}

		public string ThumbnailImagePath {
			get{ return this.gift.ItemModel.ThumbnailImagePath; }
		}

		public uint Rarity {	
			get{ return this.gift.ItemModel.Rarity; }
		}

		public uint ID {	
			get{ return this.gift.ItemModel.ElementID; }
		}

		public InventoryItemType ItemType {
			get { return this.gift.ItemModel.ItemType; }
		}

		public string ItemTypeString {
			get { return this.gift.ItemModel.ItemTypeString; }
		}

		/// <summary>
		/// ゲットした量
		/// </summary>
		public uint Amount {
			get{ return this.gift.Amount; }
		}

		/// <summary>
		/// ゲットしたキャラクターのID
		/// アイテムのタイプがキャラクターの時のみ有効な値が返される
		/// </summary>
		public uint CharacterID {
			// ItemType comes from the gift's item model, while the returned ID comes from the gift
			// itself.
			get { return ItemType == InventoryItemType.Character ? gift.ElementID : 0; }
		}

		/// <summary>
		/// 新しく手に入れたものかどうか
		/// </summary>
		public bool IsNew ()
		{
			return gift.IsNew ();
		}
		
		/// <summary>
		/// LOOTのレアリティを返す
		/// </summary>
		public LootMasterEntry.LootGrade Grade {
			// Taken from the loot rather than the gift. It is the first sort key in
			// LootsResultViewModelBuilder.Compare.
			get{ return this.loot.Grade; }
		}

		public override string ToString ()
		{
			return string.Format ("[LootResultViewModel: ViewType={0}, Name={1}, ThumbnailImagePath={2}, Rarity={3}, ID={4}, Grade={5}]", ViewType, Name, ThumbnailImagePath, Rarity, ID, Grade);
		}
	}
}
