	/*
	 * Pairs an evaluation range from its mapping data with the gifts from a gift bundle. Min and
	 * Max are read live from the mapping. Gifts is taken once at construction, and a null list
	 * becomes an empty one, so callers can iterate it without a null check.
	 */
	using Landetix.Model.Item;
namespace Landetix.GameComponent.Common.Ranking
{
	using System.Collections.Generic;
	using Landetix.Dao.MasterData;
	
	public class EvaluationRangeGift : IEvaluationRangeGift
	{
		private IEvaluationRangeToRewardSetMappingData mapping;
		
		public EvaluationRangeGift(IEvaluationRangeToRewardSetMappingData mapping, GiftBundleListModel giftBundleListModel)
		{
			this.mapping = mapping;
			this.Gifts = giftBundleListModel.GetGiftList();
			if (this.Gifts == null)
			{
				this.Gifts = new List<AbstractGiftModel>();
			}
		}

		public int MinEvaluation
		{
			get
			{
				return this.mapping.MinEvaluation;
			}
		}
		
		public int MaxEvaluation
		{
			get
			{
				return this.mapping.MaxEvaluation;
			}
		}
		
		public List<AbstractGiftModel> Gifts { get; private set; }
		
		public override string ToString()
		{
			// Gifts is formatted with List.ToString, so the output shows the list type rather than
			// its items.
			return string.Format("[EvaluationRangeGift: MinEvaluation={0}, MaxEvaluation={1}, Gifts={2}, Mapping={3}]", this.MinEvaluation, this.MaxEvaluation, this.Gifts, this.mapping);
		}
	}
}
