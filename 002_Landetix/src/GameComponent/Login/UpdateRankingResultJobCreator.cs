/*
 * Fetches the user's event ranking results for every distinct nonzero event ID in the ranking
 * master. It attaches a UserEventRankingResultRetriever to the given root. It waits until the
 * retriever's callback reports no further batch, then destroys the component. With no root, the
 * step ends at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Events;
using UnityEngine;

namespace Landetix.GameComponent.Login 
{
	public class UpdateRankingResultJobCreator 
	{
		private GameObject root;
		private int parallelRankingCount = 3;
		
		public IJob Create(GameObject root)
		{
			this.root = root;
			return new Job(ProcessRoutine(), "UpdateRankingResultJob");
		}
		
		private IEnumerator ProcessRoutine()
		{
			if (root == null) {
				yield break;
			}
			
			var rankingMasterDao = HeapManager.Get(typeof (RankingMaster).ToString()) as RankingMaster;
			var eventIDSet = new HashSet<int>();
			// Event ID 0 is skipped and duplicates collapse. For example, entries with IDs 0, 5, 5
			// and 7 leave the IDs 5 and 7.
			rankingMasterDao.Entries<RankingMasterEntry>().ForEach(rankingMaster => {
				if (rankingMaster.EventID == 0 || eventIDSet.Contains(rankingMaster.EventID)) {
					return;
				}
				eventIDSet.Add(rankingMaster.EventID);
			});

			var eventIDs = new List<int>(eventIDSet);
			var rankingResultRetriever = root.AddComponent<UserEventRankingResultRetriever>();
			rankingResultRetriever.Initialize(this.parallelRankingCount);

			var waiting = true;
			rankingResultRetriever.Process (eventIDs, true,
				delegate (Dictionary<int, IUserRankingRank> rankByEventID, bool hasNext)
				{
					// Dirty DAOs are updated after each batch the retriever reports, not only at
					// the end.
					if (HeapManager.IsDirtyDaoExists)
					{
						HeapManager.UpdateDirtyDao(false);
					}

					// Only the final batch, where hasNext is false, releases the wait loop below.
					if (!hasNext)
					{
						waiting = false;
					}
				}
			);

			while (waiting) {
				yield return null;
			}
			
			UnityEngine.Object.Destroy(rankingResultRetriever);
		}
	}
}
