using System.Collections.Generic;
using Landetix.Model.Item;

namespace Landetix.GameComponent.Common.Ranking
{
	/// <summary> The gifts for one range of evaluations (scores or ranks). </summary>
	public interface IEvaluationRangeGift
	{
		int MinEvaluation { get; }

		int MaxEvaluation { get; }

		List<AbstractGiftModel> Gifts { get; }
	}
}
