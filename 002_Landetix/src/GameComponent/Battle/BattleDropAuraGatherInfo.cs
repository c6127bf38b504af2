/*
 * Tracks one gathering round. The director counts drop events against reservedCount, and
 * IsDroppedAll turns true once they match. The stop flag delays the start of gathering. A
 * reservedCount of 0 counts as complete without any call.
 */
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	public class BattleDropAuraGatherInfo
	{
		private int reservedCount;
		private int droppedTimes;
		private bool _isStoppedGathering;
		private bool isCompletedGathering;
		
		public BattleDropAuraGatherInfo(int reservedCount)
		{
			this.reservedCount = reservedCount;
			this.droppedTimes = 0;
			this.isCompletedGathering = false;
			this._isStoppedGathering = false;
		}
		
		public int ReservedCount { get { return reservedCount; } }
		public int DroppedTimes { get { return droppedTimes; } }
		public bool IsDroppedAll { get { return droppedTimes >= reservedCount; } }
		public bool IsStoppedGathering { get { return _isStoppedGathering; } }
		public bool IsCompletedGathering { get { return isCompletedGathering || reservedCount == 0; } }
		
		public void IncrementDroppedTimes()
		{
			droppedTimes++;
		}
		
		public void SetStopGathering(bool isStop)
		{
			_isStoppedGathering = isStop;
		}
		
		public void SetGatheringCompleted()
		{
			// Completing early only logs a warning; the flag is still set.
			if (!IsDroppedAll)
			{
				Debug.LogWarning("still not dropped all aura");
			}
			
			isCompletedGathering = true;
		}
	}
}
