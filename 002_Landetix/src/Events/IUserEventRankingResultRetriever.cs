using System;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;

namespace Landetix.Events
{
	/// <summary>
	/// Looks up the player's ranks in the rankings of events; the callback gets the ranks by event ID
	/// and whether more batches follow.
	/// </summary>
	public interface IUserEventRankingResultRetriever
	{
		void Initialize(int parallelRankingCount);

		void Process(List<int> eventIDs, bool closedEventOnly, Action<Dictionary<int, IUserRankingRank>, bool> requestCallback);
	}
}
