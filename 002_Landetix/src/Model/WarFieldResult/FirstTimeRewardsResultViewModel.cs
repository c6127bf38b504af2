/*
 * Holds the display data for first-time rewards. FirstTimeRewardsResultViewModel is an ordered
 * list of entries, and each FirstTimeRewardResultViewModel pairs one gift with its reward type.
 * Name, thumbnail path, amount and item type are read from the gift on each access, not copied at
 * construction. ToString on the list joins the entries' own ToString output for logging.
 */
using System.Collections.Generic;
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
	/// 初回報酬のViewModel
	/// </summary>
	public class FirstTimeRewardsResultViewModel
	{
		/// <summary>
		/// Entries stay in the order Add was called, which is the order the builder enumerates the
		/// rewards model's gifts.
		/// </summary>
		private List<IFirstTimeRewardResultViewModel> rewardsViewModel;

		public FirstTimeRewardsResultViewModel ()
		{
			rewardsViewModel = new List<IFirstTimeRewardResultViewModel> ();
		}

		public List<IFirstTimeRewardResultViewModel> RewardsViewModel {
			get{ return rewardsViewModel; }
		}

		public void Add (IFirstTimeRewardResultViewModel rewardViewModel)
		{
			rewardsViewModel.Add (rewardViewModel);
		}

		public override string ToString ()
		{
			string rewardsString = string.Empty;
			// Entries are joined with no separator, and an empty list yields an empty string.
			rewardsViewModel.ForEach (rewardViewModel => {
				rewardsString += rewardViewModel.ToString ();
			});
			return rewardsString;
		}
	}

	/// <summary>
	/// 報酬のビューモデル
	/// </summary>
	public class FirstTimeRewardResultViewModel : IFirstTimeRewardResultViewModel
	{
		private FirstTimeRewardType type;
		private AbstractGiftModel gift;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="type">報酬の種類</param> 
		/// <param name="gift">報酬モデル</param>
		public FirstTimeRewardResultViewModel (AbstractGiftModel gift, FirstTimeRewardType type)
		{
			this.gift = gift;
			this.type = type;
		}
		
		public FirstTimeRewardType FirstTimeRewardType {
			get{ return type; }
		}

		public string Name {
			get{ return gift.ItemModel.ItemName; }
		}
		
		public string ThumbnailImagePath {
			get{ return gift.ItemModel.ThumbnailImagePath; }
		}

		public uint Amount {
			get{ return gift.Amount; }
		}
		
		public InventoryItemType ItemType {
			get{ return gift.ItemType; }
		}
		
		public AbstractGiftModel Gift {
			get { return this.gift; }
		}

		public override string ToString ()
		{
			return string.Format ("[FirstTimeRewardResultViewModel: Name={0}, ThumbnailImagePath={1}, Amount={2}]", Name, ThumbnailImagePath, Amount);
		}
	}
}
