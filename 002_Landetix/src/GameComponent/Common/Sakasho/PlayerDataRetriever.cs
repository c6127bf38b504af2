using System;
using System.Collections.Generic;
using Landetix.Dao.ImmutableDao;
using Landetix.TransactionObject;
using TeldaRel.Transaction;

namespace Landetix.GameComponent.Common.Sakasho
{
	/// <summary>
	/// Fetches the named player Daos of other players from the server and hands back one entry a
	/// player, or null when the request fails.
	/// </summary>
	public class PlayerDataRetriever : GameBehaviour
	{
		public void Execute(List<int> userIDs, string[] names, Action<List<PlayerDaoEntry>> callback)
		{
			TransactionManager.EnqueueAndExec(new SakashoGetPlayerData(
				userIDs.ToArray(),
				names,
				playerDao => callback(playerDao.Entries<PlayerDaoEntry>()),
				() => callback(null)));
		}
	}
}
