/*
 * Creates a BattleResultWinModel by passing its three arguments straight to the constructor; the
 * builder keeps no state.
 */
namespace Landetix.GameComponent.RankMatch.BattleResult
{
	using Landetix.Model.RankMatch;
	
	public class BattleResultWinModelBuilder
	{
		public BattleResultWinModelBuilder()
		{
		}

		public BattleResultWinModel BuildByModel(
			uint spotID,
			RmcPointAPI.AcquiredPoint acquiredPoint,
			RmcOpponentModel nextOpponentModel)
		{
			return new BattleResultWinModel(
				spotID,
				acquiredPoint,
				nextOpponentModel
				);
		}
	}
}
