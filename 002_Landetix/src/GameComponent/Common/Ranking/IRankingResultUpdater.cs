using System;
using Landetix.Dao.PlayerData;
using Landetix.Model.Ranking;

namespace Landetix.GameComponent.Common.Ranking
{
	/// <summary> Asks the server for the player's rank in a ranking and hands the result on. </summary>
	public interface IRankingResultUpdater
	{
		void Process(ISakashoRankingMapper rankingMapper, Action<IUserRankingRank> requestCallback);
	}
}
