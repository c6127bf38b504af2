/*
 * View models passed from NPCBattleResultWinModelBuilder to the result screen. RewardViewModel
 * copies display fields from the first gift of a gift bundle, and RoundInfoModel holds a range
 * with a round count and its maximum. NPCBattleResultWinModel groups the round info and three
 * reward lists; which constructor is used sets IsRangeClear, the flag the win controller reads to
 * choose its one- or two-phase animation.
 */
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model.Inventory;
using Landetix.Dao.MasterData;
using Landetix.Model.Item;

namespace Landetix.GameComponent.NPCWarField.BattleResult
{
    public class RewardViewModel : IRewardViewModel
    {
        /// <summary>
        /// Resolves a single gift ID into a bundle and reuses the bundle constructor.
        /// </summary>
        public RewardViewModel(uint giftID)
			: this(new Landetix.Model.Item.GiftBundleListModelBuilder().BuildByGiftID(giftID))
        {
        }
		
        /// <summary>
        /// Only the first gift of the bundle is read; callers that need every gift wrap each one in
        /// its own bundle.
        /// </summary>
        public RewardViewModel(GiftBundleListModel giftBundleList)
        {
            var giftModel = giftBundleList.GetFirstGiftModel();

            Name = giftModel.RewardName;
            Description = string.Empty;
            ThumbnailImagePath = giftModel.ItemModel.ThumbnailImagePath;
            Rarity = giftModel.ItemModel.Rarity;
            ID = giftModel.ElementID;
            ItemType = giftModel.ItemType;
            ItemTypeString = ItemType.ToString();
            // Grade is the same fixed value for every reward built here, and Description is always
            // empty.
            Grade = LootMasterEntry.LootGrade.LIMITED;
            Amount = giftModel.Amount;
        }

        public string Name { get; private set; }
        public string Description { get; private set; }
        public string ThumbnailImagePath { get; private set; }
        public uint Rarity { get; private set; }
        public uint ID { get; private set; }
        public InventoryItemType ItemType { get; private set; }
        public string ItemTypeString { get; private set; }
        public LootMasterEntry.LootGrade Grade { get; private set; }
        public uint Amount { get; private set; }
    }
	
	/// <summary>
	/// Round counts clears within Range, and MaxRound counts the areas needed to finish it; IsLoop
	/// treats a Round above MaxRound in the last range as looping.
	/// </summary>
	public class RoundInfoModel
	{
		public RoundInfoModel (RoundRangeType Range, uint Round, uint MaxRound)
		{
            this.Range		= Range;
            this.Round		= Round;
			this.MaxRound	= MaxRound;
		}
		
		public RoundRangeType Range { get;protected set; }
		public uint Round { get;protected set; }
		public uint MaxRound { get;protected set; }		
	}
	
	public class NPCBattleResultWinModel
	{	
		/// <summary>
		/// Area-clear result: IsRangeClear is false and the next-range fields stay null.
		/// </summary>
		public NPCBattleResultWinModel(RoundInfoModel roundInfo,
		                               List<IRewardViewModel> areaClearRewardsModel,
		                               List<IRewardViewModel> rangeClearRewardsModel)
		{
			IsRangeClear		    = false;
			
			this.roundInfo		    = roundInfo;
			this.areaClearRewardsModel	= areaClearRewardsModel;
			this.rangeClearRewardsModel	= rangeClearRewardsModel;
		}

        /// <summary>
        /// Range-clear result: IsRangeClear is true, though nextRoundInfo and the next reward list
        /// may still be null when the builder skipped them.
        /// </summary>
        public NPCBattleResultWinModel(RoundInfoModel roundInfo,
                                	   RoundInfoModel nextRoundInfo,
                                       List<IRewardViewModel> areaClearRewardsModel,
                                       List<IRewardViewModel> rangeClearRewardsModel,
                                       List<IRewardViewModel> nextRangeClearRewardsModel)
        {
			IsRangeClear = true;
			
			this.roundInfo		    = roundInfo;
			this.nextRoundInfo		= nextRoundInfo;
			this.areaClearRewardsModel	= areaClearRewardsModel;
			this.rangeClearRewardsModel	= rangeClearRewardsModel;
			this.nextRangeClearRewardsModel	= nextRangeClearRewardsModel;
        }
		
		public RoundInfoModel RoundInfo { 
			get{ 
				return roundInfo;
			}
		}
		
		public RoundInfoModel NextRoundInfo { 
			get{ 
				return nextRoundInfo;
			}
		}
		
		public bool IsRangeClear { get;protected set; }
		
		public List<IRewardViewModel> AreaClearRewardsModel
		{
			get { 
				return areaClearRewardsModel;
			}
		}
		
		public List<IRewardViewModel> RangeClearRewardsModel
		{
			get { 
				return rangeClearRewardsModel;
			}
		}

		public List<IRewardViewModel> NextRangeClearRewardsModel
		{
			get { 
				return nextRangeClearRewardsModel;
			}
		}
		
		/// <summary>
		/// True only in Range4 when Round exceeds MaxRound: the uint difference wraps, and casting
		/// it to int gives a negative number. Example: MaxRound 10 and Round 12 give 4294967294,
		/// which is -2 as an int.
		/// </summary>
		public bool IsLoop{
			get {
				return (roundInfo.Range == RoundRangeType.Range4) && ((int)(roundInfo.MaxRound - roundInfo.Round) < 0);
			}
		}

		private RoundInfoModel roundInfo;
		private RoundInfoModel nextRoundInfo;
        private List<IRewardViewModel> areaClearRewardsModel;
        private List<IRewardViewModel> rangeClearRewardsModel;
        private List<IRewardViewModel> nextRangeClearRewardsModel;
	}
}
