/*
 * Holds rank-match opponent candidates in a list that keeps their order, with a PlayerID set kept
 * in step for lookups. Add rejects a second candidate with the same PlayerID without touching the
 * list, and Remove throws if the two collections disagree. SortAndTrimList orders the list by
 * MainUnitStrength and then thins it to 200.
 */
using System.Collections.Generic;

namespace Landetix.Model.RankMatch
{
	public class RmcOpponentCandidatesHolder
	{
		const int MaxItemNum = 200;

		private List<RmcOpponentModel> candidateList = null;
		private HashSet<uint> candidateIDSet = null;

		public RmcOpponentCandidatesHolder()
		{
			candidateList = new List<RmcOpponentModel>();
			candidateIDSet = new HashSet<uint>();
		}
		
		public List<RmcOpponentModel> CandidateList
		{
			get { return candidateList; }
		}
		
		public RmcOpponentModel this[int index]
		{
			get { return candidateList[index]; }
		}

		public bool ContainsPlayerID(uint playerID)
		{
			return candidateIDSet.Contains(playerID);
		}

		public bool Add(RmcOpponentModel opponentModel)
		{
			bool added = candidateIDSet.Add(opponentModel.PlayerID);
			if (!added)
			{
				return false;
			}
			
			candidateList.Add(opponentModel);
			return true;
		}
		
		public bool Remove(RmcOpponentModel opponentModel)
		{
			bool listRemove = candidateList.Remove(opponentModel);
			bool setRemove = candidateIDSet.Remove(opponentModel.PlayerID);
			
			if (listRemove != setRemove)
			{
				throw new System.Exception(string.Format("Inconsistent remove result! candidateList.Remove:{0}, candidateIDSet:{1}", listRemove, setRemove));
			}
			
			return listRemove;
		}

		public void SortAndTrimList()
		{
			candidateList.Sort(CandidateSortComparer);
			TrimExcessItems();
		}

		int CandidateSortComparer(RmcOpponentModel a, RmcOpponentModel b)
		{
			return (int)(a.MainUnitStrength - b.MainUnitStrength);
		}

		public void TrimExcessItems()
		{
			if (candidateList.Count <= MaxItemNum)
			{
				return;
			}
			
			int removeItemNum = candidateList.Count - MaxItemNum;
			// Removes evenly spaced entries. With 250 candidates, 50 must go and the interval is
			// 250/51, about 4.9, so the entries at indices 4, 9, up to 245 are dropped and the
			// first entry is kept. Targets are collected before any removal, so earlier removals
			// don't shift later indices.
			float interval = (float)candidateList.Count / (float)(removeItemNum + 1);
			var removeCandidateList = new List<RmcOpponentModel>();
			
			for (int i = 1; i <= removeItemNum; i++)
			{
				int candidateIndex = (int)(interval * i);
				removeCandidateList.Add(candidateList[candidateIndex]);
			}
			
			foreach (var item in removeCandidateList)
			{
				Remove(item);
			}
		}
	}
}
