using TeldaRel.Scene;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	/// <summary>
	/// The popup with one day's rank match result: the player's position, points, grade and its rise or
	/// fall, and the next battle's note unless the term ends that day. It counts as open from Open until
	/// its close button or the back key closes it.
	/// </summary>
	public class RmcDailyResultController : GameBehaviour, IBackKeyAcceptable
	{
		[SerializeField] private UILabel dayLabel;
		[SerializeField] private UILabel positionLabel;
		[SerializeField] private UILabel pointLabel;
		[SerializeField] private GradeLabelController gradeLabel;
		[SerializeField] private RmcUpDownIndicatorController gradeChangeIndicator;
		[SerializeField] private GameObject nextBattleObject;

		public int Day { get; set; }
		public uint Position { get; set; }
		public int Point { get; set; }
		public int Grade { get; set; }
		public int GradeChange { get; set; }
		public bool DisplayNextBattle { get; set; }
		public bool IsOpen { get; private set; }

		public virtual void Open()
		{
			dayLabel.text = Day.ToString();
			positionLabel.text = Position.ToString();
			pointLabel.text = Point.ToString();
			gradeLabel.Setup((uint)Grade);
			gradeChangeIndicator.Setup(GradeChange);
			nextBattleObject.SetActive(DisplayNextBattle);
			IsOpen = true;
			HistoryManager.PushBackableElem(this);
		}

		/// <summary> The close button's handler. </summary>
		public void Close()
		{
			if (IsOpen)
			{
				IsOpen = false;
				HistoryManager.RemoveBackableElem(this);
			}
		}

		public void Back()
		{
			Close();
		}
	}
}
