/*
 * Tracks the user's event points, battle and win counts and win streak in the event models. It
 * also maps points to a point-range tier from master data. FinishBattle routes to Win or Lose
 * after counting the battle. LastPoint reconstructs the pre-battle total from the last opponent's
 * reward.
 */
using System;
using Landetix.Events.Common.UserEventData;
using Landetix.Events.Common.UserEventResultData;
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;

namespace Landetix.GameComponent.Pvp.Model
{
	public class PvpEventUserStatus : GameBehaviour, IPvpUserStatus
	{
		private PvpUserEventSchemeDataModel userEventSchemeDataModel;
		private PvpUserEventResultSchemeDataModel userEventResultSchemeDataModel;
		
		#region IPvpUserStatus implementation
		
		public void Initialize(PvpUserEventSchemeDataModel userEventSchemeDataModel, PvpUserEventResultSchemeDataModel  userEventResultSchemeDataModel)
		{
			this.userEventSchemeDataModel = userEventSchemeDataModel;
			this.userEventResultSchemeDataModel = userEventResultSchemeDataModel;
		}
		
		public void FinishBattle(bool didUserWin, IPvpOpponent opponent)
		{
			// The battle is counted before the outcome, for wins and losses alike.
			this.userEventSchemeDataModel.BattleCount++;
			if (didUserWin)
			{
				Win(opponent);
			}
			else
			{
				Lose();
			}
		}
		
		/// <summary>
		/// Throws on a second call, so this flag can only go from false to true once.
		/// </summary>
		public void PurgedOldBattleLog()
		{
			if(HasPurgedOldBattleLog)
			{
				throw new Exception("can't mark purged old battle log twice!");
			}
			
			this.userEventSchemeDataModel.HasPurgedOldBattleLog = true;
		}
		
		private readonly int consecutiveWinCountForMaxMoneyBonusRate = 40;
		private readonly double maxMoneyBonusRate = 4.0;
		
		private void Win(IPvpOpponent opponent)
		{
			// The opponent's AvailablePoint is added to the total; LastPoint subtracts the same
			// amount to recover the prior total.
			this.userEventResultSchemeDataModel.Point += opponent.AvailablePoint;
			this.userEventSchemeDataModel.WinCount++;
			this.userEventSchemeDataModel.ConsecutiveWinCount++;
		}

		private void Lose()
		{
			this.userEventSchemeDataModel.ConsecutiveWinCount = 0;
		}

		public void FinishTutorial (int tutorialType)
		{
			this.userEventSchemeDataModel.AddCompletedTutorialType(tutorialType);
			// Starts a save only when dirty data exists, and does not wait for it to finish.
			if (HeapManager.IsDirtyDaoExists)
			{
				HeapManager.UpdateDirtyDao();
			}
		}

		public bool IsTutorialFinished (int tutorialType)
		{
			return this.userEventSchemeDataModel.CompletedTutorialTypeContains(tutorialType);
		}

		public int GetCurrentPointRange ()
		{
			return GetPointRangeByPoint(Point);
		}

		/// <summary>
		/// Sorts the event's entries by Range and returns the first entry whose successor's
		/// MinPoint is above point, else the last entry. With MinPoints 0, 100 and 500, a point of
		/// 250 gives the second entry and 600 gives the third. At least one entry must exist for
		/// the event.
		/// </summary>
		public int GetPointRangeByPoint (int point)
		{
			var eventID = this.userEventSchemeDataModel.EventID;
			var master = (PvpEventPointRangeMaster)HeapManager.Get(typeof(PvpEventPointRangeMaster).ToString());
			var entryList = master.FindAllByEventID(eventID);
			entryList.Sort((a, b) => a.Range - b.Range);

			PvpEventPointRangeMasterEntry pointRange = null;
			var lastIndex = entryList.Count - 1;
			for (var i = 0; i < lastIndex; i++)
			{
				if (point < entryList[i+1].MinPoint)
				{
					pointRange = entryList[i];
					break;
				}
			}
			if (pointRange == null)
			{
				pointRange = entryList[lastIndex];
			}

			return pointRange.Range;
		}

		#endregion
		
		#region IPvpUserStatus implementation
		
		public int Point
		{
			get
			{
				return this.userEventResultSchemeDataModel.Point;
			}
		}
		
		public int LastPoint
		{
			get
			{
				// Looks for the last-opponent component in the children of the enclosing PvP
				// behaviour; without one, or after a loss, the current total is returned.
				var pvpLastOpponent = this.gameObject.GetComponentInParent(typeof(IPvpBehaviour)).GetComponentInChildren(typeof(IPvpLastOpponent));
				if (pvpLastOpponent == null)
				{
					return this.userEventResultSchemeDataModel.Point;
				}
				if (!this.userEventSchemeDataModel.DidPlayerWin)
				{
					return this.userEventResultSchemeDataModel.Point;
				}
				var lastOpponent = pvpLastOpponent.GetComponent(typeof(IPvpOpponent)) as IPvpOpponent;
				return this.userEventResultSchemeDataModel.Point - lastOpponent.AvailablePoint;
			}
		}

		public int BattleCount {
			get {
				return this.userEventSchemeDataModel.BattleCount;
			}
		}

		public int WinCount {
			get {
				return this.userEventSchemeDataModel.WinCount;
			}
		}

		public int ConsecutiveWinCount {
			get {
				return this.userEventSchemeDataModel.ConsecutiveWinCount;
			}
		}
		
		public bool HasPurgedOldBattleLog
		{
			get
			{
				return this.userEventSchemeDataModel.HasPurgedOldBattleLog;
			}
		}
		
		public long? FirstBattleAt
		{
			get
			{
				return this.userEventSchemeDataModel.FirstBattleAt;
			}
		}

		/// <summary>
		/// With a 4.0 maximum over 40 wins, the formula reduces to floor(streak)*0.1 capped at 4.0.
		/// A streak of 7 gives 0.7, and 40 or more gives 4.0.
		/// </summary>
		public double ConsecutiveWinCountMoneyBonusRate {
			get {
				return Math.Min(this.maxMoneyBonusRate, ((double)Math.Floor((10 * this.ConsecutiveWinCount * this.maxMoneyBonusRate) / this.consecutiveWinCountForMaxMoneyBonusRate)) * 0.1);
			}
		}
		#endregion
	}
}
