/*
 * Shows the time left until the next battle power recovery as minutes and seconds in a label, and
 * toggles visibility through AnimatedAlpha. Initialize records the widget's starting alpha so that
 * Show can restore it.
 */
using UnityEngine;

using Landetix.Library;
using Landetix.GameComponent.Pvp.Model;

namespace Landetix.GameComponent.Pvp.Controller
{

	public class PvpBattlePowerRecoverTimeController : GameBehaviour
	{
		[SerializeField]
		private UILabel  timeToRecoverLabel;

		private	float	 initialAlpha;

		[SerializeField]
		private string	timeFormat = "{0}:{1}";

		[SerializeField]
		private bool	useWideCharacterDidit = true;

		public void Initialize()
		{
			initialAlpha = GetComponent<UIWidget>().alpha;
		}

		public void Show()
		{
			AnimatedAlpha animatedAlpha = GetComponent<AnimatedAlpha>();
			animatedAlpha.alpha = initialAlpha;
		}

		public void Hide()
		{
			AnimatedAlpha animatedAlpha = GetComponent<AnimatedAlpha>();
			animatedAlpha.alpha = 0.0f;
		}

		public void UpdateRecoverTime(Landetix.Model.BattlePower battlePower)
		{
			int minute = 0;
			int second = 0;

			if (battlePower.IsMax) {
				Hide();
			} else {
				long nextRecoverTime = battlePower.NextRecoverTime;
				// Duration makes the span absolute, so a recovery time that has already passed
				// still yields a positive span.
				System.TimeSpan timeToRecoverSpan = (DateUtil.UnixTimeToDateTime(nextRecoverTime) - DateUtil.UnixDateTime()).Duration();

				if(timeToRecoverSpan.TotalSeconds > 0.0d)
				{
					// Whole minutes come from TotalMinutes, so a span of 1 h 5 min shows 65;
					// seconds are the remainder, from 0 to 59.
					minute = Mathf.FloorToInt((float)timeToRecoverSpan.TotalMinutes);
					second = timeToRecoverSpan.Seconds;
				}
			}

			// At max power the label is hidden but its text is still set, with zero minutes and
			// seconds.
			string timeString = null;

			if(useWideCharacterDidit)
			{
				string minuteString = string.Format("{0:D2}", minute).ConvertNarrowNumberToWideNumber();
				string secondString = string.Format("{0:D2}", second).ConvertNarrowNumberToWideNumber();
				timeString = string.Format(timeFormat, minuteString, secondString);
			}
			else
			{
				timeString = string.Format(timeFormat, minute, second);
			}

			timeToRecoverLabel.text = timeString;
		}
	}
}
