/*
 * Scores a finished war field session against three checks, in the order given by the comments
 * inside the constructor. The number of checks passed becomes a rank and a reward multiplier. The
 * result of each check is kept for Get, and Count, Multiply and Rank hold the summary.
 */
using Landetix.Dao.PlayerData;
using System.Collections.Generic;

namespace Landetix.Model.WarFieldResult
{
	public class EvalResultViewModel
	{
		private List<bool> checkList;

		public EvalResultViewModel (
			UserWarFieldSessionDataEntry userWarFieldSession
		)
		{
			checkList = new List<bool> ();
			UserWarFieldSessionDataEntry.StatisticData statistic = null;
			if (userWarFieldSession != null) {
				statistic = userWarFieldSession.Statistic;
			}
			// Without session statistics every check counts as passed, so the result is rank S
			// with a 2.0 multiplier.
			if (statistic != null) {
				// Evaluation Order
				// 1. 全ての目的地にたどり着く
				if (statistic.TargetAreaCount == statistic.OccupatedTargetAreaCount) {
					checkList.Add (true);
				} else {
					checkList.Add (false);
				}
				
				// 2. 仲間を死なせない
				if (statistic.DeadUnitCount == 0) {
					checkList.Add (true);
				} else {
					checkList.Add (false);
				}
				
				// 3. HPを一度も回復しない
				if (statistic.RecoverEmptyLifeWithUnitsAlive + statistic.RecoverEmptyLifeWithoutUnitsAlive + statistic.ExtendRound == 0) {
					checkList.Add (true);
				} else {
					checkList.Add (false);
				}
			} else {
				Debug.Log("Statistic of UserWarFieldSessionDataEntry is null");
				checkList.Add (true);
				checkList.Add (true);
				checkList.Add (true);
			}

			uint clearCount = 0;
			for (int i = 0; i < checkList.Count; i++) {
				if (checkList [i]) {
					clearCount++;
				}
			}
			float resultMultiply = 1.0f;
			string rank = "C";
			// The passed count maps 3 to S at 2.0, 2 to A at 1.5, 1 to B at 1.2 and 0 to C at 1.0.
			if (clearCount == 3) {
				resultMultiply = 2.0f;
				rank = "S";
			} else if (clearCount == 2) {
				resultMultiply = 1.5f;
				rank = "A";
			} else if (clearCount == 1) {
				resultMultiply = 1.2f;
				rank = "B";
			} else {
				resultMultiply = 1.0f;
				rank = "C";
			}

			this.Count = clearCount;
			this.Multiply = resultMultiply;
			this.Rank = rank;
		}
		
		public float Multiply {
			get;
			protected set;
		}
		
		public uint Count {
			get;
			protected set;
		}
		
		public string Rank {
			get;
			protected set;
		}

		/// <summary>
		/// Valid indexes are 0 to 2, in check order; any other index throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public bool Get (int i)
		{
			return checkList [i];
		}

		public bool IsMaxRank()
		{
			// Casts the passed count straight to WarFieldEvaluation, so the answer depends on
			// which count equals S's underlying value, not on Rank.
			WarFieldEvaluation warFieldEvaluation=(WarFieldEvaluation)Count;
			return warFieldEvaluation == WarFieldEvaluation.S;
		}
		
	}
}
