/*
 * Counts down to an enemy retreat each frame, filling a circle by the share of the retreat
 * interval still left and showing the time left as MM:SS, with minutes capped at 99.
 */
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcOpponentTimerController : GameBehaviour
	{
		#region Serialize
		
		[SerializeField]
		private UISprite progressCircleSprite;
		
		[SerializeField]
		private UILabel timeLabel;
		#endregion
		#region Inner Variable
		
		long enemyRetreatTime;
		
		long retreatInterval;
		#endregion
		#region Public Method
		
		public void Setup(long enemyRetreatTime, long retreatInterval)
		{
			this.enemyRetreatTime = enemyRetreatTime;
			this.retreatInterval = retreatInterval;
		}
		#endregion
		#region MonoBehaviour Method
		
		void Update()
		{
			// Calc.
			long restPeriod = enemyRetreatTime * 1000 - DateUtil.UnixTime();
			
			float progressRate = (float)restPeriod / (retreatInterval * 1000);
			progressRate = Mathf.Max(progressRate, 0.0f);
			
			// Adding 1000 before the integer division rounds up to whole seconds: 75,400 ms left
			// gives 76 s, shown as 01:16, and the label reads 00:00 only once the time has passed.
			int restPeriodSec = (int)((restPeriod + 1000) / 1000);
			restPeriodSec = Mathf.Max(restPeriodSec, 0);
			
			int mim = restPeriodSec / 60;
			int sec = restPeriodSec % 60;
			
			mim = Mathf.Clamp(mim, 0, 99);
			sec = Mathf.Clamp(sec, 0, 59);
			
			// View.
			timeLabel.text = string.Format("{0:D2}:{1:D2}", mim, sec);
			progressCircleSprite.fillAmount = progressRate;
		}
		#endregion
	}
}
