/*
 * An abstract base that turns a reward group ID into evaluation ranges that each carry gifts.
 * Subclasses supply the mapping rows for a group and the reward rows for each mapping. Initialize
 * builds one EvaluationRangeGift per mapping by gathering the reward rows' gift IDs into a gift
 * bundle. Ranges is empty until Initialize has run.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common.Ranking;
using Landetix.Model.Ranking;
using Landetix.Model.Item;

namespace Landetix.GameComponent.Common.Ranking
{
	public abstract class EvaluationRewardList<TEvaluationRangeToRewardSetMappingData, TEvaluationRewardData> :
		GameBehaviour
	where TEvaluationRangeToRewardSetMappingData : IEvaluationRangeToRewardSetMappingData
	where TEvaluationRewardData : IEvaluationRewardData
	{
		private uint rewardGroupID; // 報酬グループID
		private List<TEvaluationRangeToRewardSetMappingData> evaluationRangeToRewardSetMappingDataList;
		private List<IEvaluationRangeGift> ranges;

		protected abstract List<TEvaluationRangeToRewardSetMappingData>
			GetEvaluationRangeToRewardSetMappingDataList(uint rewardGroupID);

		protected abstract List<TEvaluationRewardData>
			GetEvaluationRewardDataList(TEvaluationRangeToRewardSetMappingData evaluationRangeToRewardSetMapping);

		public List<IEvaluationRangeGift> Ranges
		{
			get
			{
				// A new copy is returned on each call, so callers cannot change the stored list.
				// Before Initialize, the result is a fresh empty list.
				return null == this.ranges
					? new List<IEvaluationRangeGift>()
					: new List<IEvaluationRangeGift>(this.ranges);
			}
		}

		public void Initialize(ISakashoRankingMapper rankingMapper, uint rewardGroupID)
		{
			this.rewardGroupID = rewardGroupID;
			this.evaluationRangeToRewardSetMappingDataList
			    = this.GetEvaluationRangeToRewardSetMappingDataList(rewardGroupID);
			// The ranges are built in a local list that follows the mapping order. The field is
			// assigned only after every range is built.
			List<IEvaluationRangeGift> ranges = new List<IEvaluationRangeGift>();
			this.evaluationRangeToRewardSetMappingDataList.ForEach(
				(TEvaluationRangeToRewardSetMappingData mappingData) =>
				{
					ranges.Add(this.BuildRange(mappingData));
				});
			this.ranges = ranges;
		}

		private IEvaluationRangeGift BuildRange(TEvaluationRangeToRewardSetMappingData mappingData)
		{
			List<TEvaluationRewardData> rewardDataList = this.GetEvaluationRewardDataList(mappingData);
			// The gift IDs keep the order of the reward rows, and duplicates are not removed here.
			List<uint> giftIDs = new List<uint>();
			rewardDataList.ForEach((TEvaluationRewardData rewardData) =>
			{
				giftIDs.Add(rewardData.GiftID);
			});
			GiftBundleListModel giftBundleListModel = new GiftBundleListModelBuilder().BuildByGiftIDs(giftIDs);
			return new EvaluationRangeGift(mappingData, giftBundleListModel);
		}
	}
}
