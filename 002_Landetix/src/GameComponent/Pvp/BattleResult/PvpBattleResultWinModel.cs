/*
 * Builds the data shown on the PvP victory screen. PvpBattleResultWinModelBuilder turns several
 * inputs into lists of IRewardViewModel: the last opponent's point and money rewards, the point
 * reward gifts, and the current and next range rewards. It wraps these lists with round progress
 * in a PvpBattleResultWinModel. The constructor it picks sets IsRangeClear, which later chooses
 * the one-step or two-step animation and whether a next-range panel exists. Each reward view model
 * copies its values once at construction and never changes them.
 */
using System.Collections.Generic;
using static Landetix.Dao.MasterData.LootMasterEntry;
using Landetix.Model.Item;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.Pvp.BattleResult {
	/// <summary>
	/// Common shape every reward entry presents to the result panels, whether it comes from a gift,
	/// PvP points or money.
	/// </summary>
	public interface IRewardViewModel
	{
		 string Name { get;}
		 string Description { get;}
		 string ThumbnailImagePath { get;}
		 uint Rarity { get;}
		 uint ID { get;}
		 InventoryItemType ItemType { get;}
		 string ItemTypeString { get;}
		 LootGrade Grade { get;}
		 uint Amount { get;}
	}

	public class RewardViewModel : IRewardViewModel
	{
		/// <summary>
		/// Builds the gift bundle for the ID and shows only its first gift. Description is always
		/// empty and Grade is always Gold.
		/// </summary>
		public RewardViewModel(uint giftID)
		{
			GiftBundleListModel giftModel = new GiftBundleListModelBuilder().BuildByGiftID(giftID);
			AbstractGiftModel abstractGiftModel = giftModel.GetFirstGiftModel();
			this.Name = abstractGiftModel.RewardName;
			this.Description = string.Empty;
			this.ThumbnailImagePath = abstractGiftModel.ItemModel.ThumbnailImagePath;
			this.Rarity = abstractGiftModel.ItemModel.Rarity;
			this.ID = abstractGiftModel.ElementID;
			this.ItemType = abstractGiftModel.ItemType;
			this.ItemTypeString = this.ItemType.ToString();
			this.Grade = LootGrade.Gold;
			this.Amount = abstractGiftModel.Amount;
		}

		/// <summary>
		/// Same mapping as the gift-ID constructor, taken from a gift model already in hand.
		/// </summary>
		public RewardViewModel(AbstractGiftModel giftModel)
		{
			this.Name = giftModel.RewardName;
			this.Description = string.Empty;
			this.ThumbnailImagePath = giftModel.ItemModel.ThumbnailImagePath;
			this.Rarity = giftModel.ItemModel.Rarity;
			this.ID = giftModel.ElementID;
			this.ItemType = giftModel.ItemType;
			this.ItemTypeString = this.ItemType.ToString();
			this.Grade = LootGrade.Gold;
			this.Amount = giftModel.Amount;
		}

		public string Name { get; private set; }
		public string Description { get; private set; }
		public string ThumbnailImagePath { get; private set; }
		public uint Rarity { get; private set; }
		public uint ID { get; private set; }
		public InventoryItemType ItemType { get; private set; }
		public string ItemTypeString { get; private set; }
		public LootGrade Grade { get; private set; }
		public uint Amount { get; private set; }
	}

	public class PointRewardViewModel : IRewardViewModel
	{
		/// <summary>
		/// PvP point entry: a localized name, no thumbnail, rarity and ID of 0, and only the amount
		/// taken from the caller.
		/// </summary>
		public PointRewardViewModel(uint amount)
		{
			this.Name = TeldaRel.Localize.Text.Get("pvp.battle_flag");
			this.Description = string.Empty;
			this.ThumbnailImagePath = string.Empty;
			this.Rarity = 0;
			this.ID = 0;
			this.ItemType = InventoryItemType.PvpPoint;
			this.ItemTypeString = this.ItemType.ToString();
			this.Grade = LootGrade.Gold;
			this.Amount = amount;
		}

		public string Name { get; private set; }
		public string Description { get; private set; }
		public string ThumbnailImagePath { get; private set; }
		public uint Rarity { get; private set; }
		public uint ID { get; private set; }
		public InventoryItemType ItemType { get; private set; }
		public string ItemTypeString { get; private set; }
		public LootGrade Grade { get; private set; }
		public uint Amount { get; private set; }
	}

	public class MoneyRewardViewModel : IRewardViewModel
	{
		private MoneyItemData data;

		/// <summary>
		/// Name, image, rarity, ID and type come from a MoneyItemData built with a fixed argument;
		/// only the amount varies.
		/// </summary>
		public MoneyRewardViewModel(uint amount)
		{
			this.data = new MoneyItemData(3);
			this.Name = data.ItemName;
			this.Description = string.Empty;
			this.ThumbnailImagePath = data.ThumbnailImagePath;
			this.Rarity = data.Rarity;
			this.ID = data.ElementID;
			this.ItemType = data.ItemType;
			this.ItemTypeString = this.ItemType.ToString();
			this.Grade = LootGrade.Gold;
			this.Amount = amount;
		}

		public string Name { get; private set; }
		public string Description { get; private set; }
		public string ThumbnailImagePath { get; private set; }
		public uint Rarity { get; private set; }
		public uint ID { get; private set; }
		public InventoryItemType ItemType { get; private set; }
		public string ItemTypeString { get; private set; }
		public LootGrade Grade { get; private set; }
		public uint Amount { get; private set; }
	}

	/// <summary>
	/// Progress within one range. Round is the points gained and MaxRound the total, and consumers
	/// read MaxRound - Round as what is left.
	/// </summary>
	public class RoundInfoModel
	{
		public RoundInfoModel(RoundRangeType Range, uint Round, uint MaxRound)
		{
			this.Range = Range;
			this.Round = Round;
			this.MaxRound = MaxRound;
		}

		public RoundRangeType Range { get; protected set; }
		public uint Round { get; protected set; }
		public uint MaxRound { get; protected set; }
	}

	/// <summary>
	/// Result of a win. The four-list constructor leaves IsRangeClear false and the next-range
	/// fields null. The six-list constructor sets IsRangeClear true and stores the next-range
	/// fields, though the builder may still pass null for them.
	/// </summary>
	public class PvpBattleResultWinModel
	{
		private RoundInfoModel roundInfo;
		private RoundInfoModel nextRoundInfo;

		private List<IRewardViewModel> areaClearRewardsModel;
		private List<IRewardViewModel> pointClearRewardsModel;
		private List<IRewardViewModel> rangeClearRewardsModel;
		private List<IRewardViewModel> nextRangeClearRewardsModel;

		public PvpBattleResultWinModel(RoundInfoModel roundInfo,
									   List<IRewardViewModel> areaClearRewardsModel,
									   List<IRewardViewModel> pointClearRewardsModel,
									   List<IRewardViewModel> rangeClearRewardsModel)
		{
			this.IsRangeClear = false;
			this.roundInfo = roundInfo;
			this.areaClearRewardsModel = areaClearRewardsModel;
			this.pointClearRewardsModel = pointClearRewardsModel;
			this.rangeClearRewardsModel = rangeClearRewardsModel;
		}

		public PvpBattleResultWinModel(RoundInfoModel roundInfo,
									   RoundInfoModel nextRoundInfo,
									   List<IRewardViewModel> areaClearRewardsModel,
									   List<IRewardViewModel> pointClearRewardsModel,
									   List<IRewardViewModel> rangeClearRewardsModel,
									   List<IRewardViewModel> nextRangeClearRewardsModel)
		{
			this.IsRangeClear = true;
			this.roundInfo = roundInfo;
			this.nextRoundInfo = nextRoundInfo;
			this.areaClearRewardsModel = areaClearRewardsModel;
			this.pointClearRewardsModel = pointClearRewardsModel;
			this.rangeClearRewardsModel = rangeClearRewardsModel;
			this.nextRangeClearRewardsModel = nextRangeClearRewardsModel;
		}

		public RoundInfoModel RoundInfo
		{
			get {
				return this.roundInfo;
			}
		}

		public RoundInfoModel NextRoundInfo
		{
			get {
				return this.nextRoundInfo;
			}
		}

		public bool IsRangeClear { get; protected set; }

		public List<IRewardViewModel> AreaClearRewardsModel
		{
			get {
				return this.areaClearRewardsModel;
			}
		}
		public List<IRewardViewModel> PointClearRewardsModel
		{
			get {
				return this.pointClearRewardsModel;
			}
		}
		public List<IRewardViewModel> RangeClearRewardsModel
		{
			get {
				return this.rangeClearRewardsModel;
			}
		}
		public List<IRewardViewModel> NextRangeClearRewardsModel
		{
			get {
				return this.nextRangeClearRewardsModel;
			}
		}

		/// <summary>
		/// ブロック内を1周した時true(1～4の次は0)
		/// </summary>
		/// <value><c>true</c> if this instance is loop; otherwise, <c>false</c>.</value>
		public bool IsLoop
		{
			get
			{
				// Range0 always counts as a loop. Range4 counts only when Round has passed
				// MaxRound: with Round 12 and MaxRound 10 the unsigned difference wraps and the
				// int cast gives -2, so the result is true, while Round 7 gives 3 and false.
				if(this.roundInfo.Range == RoundRangeType.Range0)
				{// 0 -> 1
					return true;
				}
				else if((this.roundInfo.Range == RoundRangeType.Range4) &&
						((int)(this.roundInfo.MaxRound - this.roundInfo.Round) < 0))
				{// 3 -> 4
					return true;
				}
				else
				{
					return false;
				}
			}
		}
	}

	/// <summary>
	/// Stateless; each BuildByModel call creates fresh lists and a fresh model.
	/// </summary>
	public class PvpBattleResultWinModelBuilder
	{
		public PvpBattleResultWinModelBuilder()
		{
		}

		public PvpBattleResultWinModel BuildByModel(Landetix.GameComponent.Pvp.Model.IPvpOpponent lastOpponent,
													Landetix.GameComponent.Pvp.Model.IPvpPointReward pointReward,
													Landetix.GameComponent.Pvp.Model.IPvpPointRangeReward pointRangeReward,
													Landetix.GameComponent.Pvp.Model.IPvpNextPointRangeReward nextPointRangeReward)
		{
			// A null Point or RemainingPoint counts as 0. With Point 10 and RemainingPoint 3,
			// currentPoint is 7 of a maximum of 10.
			int maxPoint = nextPointRangeReward.Point == null ? 0 : ((int)nextPointRangeReward.Point);
			int remainingPoint = nextPointRangeReward.RemainingPoint == null ? 0 : ((int)nextPointRangeReward.RemainingPoint);
			int currentPoint = maxPoint - remainingPoint;

			// Both round infos carry the same point numbers and differ only in range; a missing
			// current range becomes Range0.
			RoundInfoModel curRoundInfo = new RoundInfoModel(((pointRangeReward == null || pointRangeReward.Range == null) ? RoundRangeType.Range0 : (RoundRangeType)pointRangeReward.Range),
															 (uint)currentPoint,
															 (uint)maxPoint);
			RoundInfoModel nextRoundInfo = new RoundInfoModel((nextPointRangeReward.Range == null ? RoundRangeType.Range0 : (RoundRangeType)nextPointRangeReward.Range),
															 (uint)currentPoint,
															 (uint)maxPoint);

			List<IRewardViewModel> areaClearRewardsModelLocal = new List<IRewardViewModel>();
			List<IRewardViewModel> pointClearRewardsModelLocal = new List<IRewardViewModel>();
			List<IRewardViewModel> rangeClearRewardsModelLocal = new List<IRewardViewModel>();
			List<IRewardViewModel> nextRangeClearRewardsModelLocal = new List<IRewardViewModel>();

			bool isRangeClear = false;

			// Opponent rewards are added only when positive, points before money.
			if(lastOpponent != null)
			{
				if(lastOpponent.AvailablePoint > 0) {
					areaClearRewardsModelLocal.Add(new PointRewardViewModel((uint)lastOpponent.AvailablePoint));
				}
				if(lastOpponent.AvailableMoney > 0) {
					areaClearRewardsModelLocal.Add(new MoneyRewardViewModel((uint)lastOpponent.AvailableMoney));
				}
			}

			if(pointReward != null)
			{
				if(pointReward.Gifts.Count > 0) {
					foreach(AbstractGiftModel giftModelItem in pointReward.Gifts) {
						pointClearRewardsModelLocal.Add(new RewardViewModel(giftModelItem));
					}
				}
			}

			// A range clear is decided solely by the current range reward having at least one
			// gift.
			if(pointRangeReward != null)
			{
				if(pointRangeReward.Gifts.Count > 0) {
					isRangeClear = true;
					foreach(AbstractGiftModel giftModelItem in pointRangeReward.Gifts) {
						rangeClearRewardsModelLocal.Add(new RewardViewModel(giftModelItem));
					}
				}
			}

			if(nextPointRangeReward != null)
			{
				if(nextPointRangeReward.Gifts.Count > 0) {
					foreach(AbstractGiftModel giftModelItem in nextPointRangeReward.Gifts) {
						nextRangeClearRewardsModelLocal.Add(new RewardViewModel(giftModelItem));
					}
				}
			}

			// On a Range4 clear there is no next range, so the next info and rewards are passed as
			// null, and SecondRewardPanelController then hides its second panel.
			if(isRangeClear) {
				if(curRoundInfo.Range == RoundRangeType.Range4) {
					return new PvpBattleResultWinModel(curRoundInfo,
													   null,
													   areaClearRewardsModelLocal,
													   pointClearRewardsModelLocal,
													   rangeClearRewardsModelLocal,
													   null);
				}
				else {
					return new PvpBattleResultWinModel(curRoundInfo,
													   nextRoundInfo,
													   areaClearRewardsModelLocal,
													   pointClearRewardsModelLocal,
													   rangeClearRewardsModelLocal,
													   nextRangeClearRewardsModelLocal);
				}
			}
			else {
				// Without a range clear, the next range becomes RoundInfo and its rewards fill the
				// range-clear slot. rangeClearRewardsModelLocal is always empty in this branch.
				return new PvpBattleResultWinModel(nextRoundInfo,
												   areaClearRewardsModelLocal,
												   pointClearRewardsModelLocal,
												   nextRangeClearRewardsModelLocal);
			}

		}
	}
}
