/*
 * Counts down to an end time given in seconds, redrawing every frame in full-width digits. Under
 * one hour it shows minutes, seconds and hundredths; from one hour up it shows hours and minutes,
 * capped at 99:59. Setup must supply the end time; until then it is 0, so the display reads zero.
 */
using System;
using Landetix.Library;
using Landetix.Model.RankMatch;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcRemainingTimeController : GameBehaviour
	{
		// 1時間以降のスタイル
		[SerializeField]
		private GameObject longStyleWidgetGO = null;
		[SerializeField]
		private UILabel longStyleHoursLabel = null;
		[SerializeField]
		private UILabel longStyleMinutesLabel = null;
		
		// 1時間未満のスタイル
		[SerializeField]
		private GameObject shortStyleWidgetGO = null;
		[SerializeField]
		private UILabel shortStyleMinutesLabel = null;
		[SerializeField]
		private UILabel shortStyleSecondsLabel = null;
		[SerializeField]
		private UILabel shortStyleSubsecondsLabel = null;
		
		
		private long endTimeInSec;
		
		
		public void Setup(long endTimeInSec)
		{
			this.endTimeInSec = endTimeInSec;
		}
		
		void Update()
		{
			long remainingTimeInMilliSec = (endTimeInSec * 1000) - RmcTime.NowInMilliSec;
			// Once the end time has passed, the remaining time is held at 0 rather than going
			// negative.
			remainingTimeInMilliSec = remainingTimeInMilliSec < 0 ? 0 : remainingTimeInMilliSec;
			TimeSpan ts = new TimeSpan(remainingTimeInMilliSec * TimeSpan.TicksPerMillisecond);
			
			// 3600000 ms is one hour, so 3599999 ms still uses the short style.
			if (remainingTimeInMilliSec < 3600000)
			{
				UpdateShortStyleText(ts);
			}
			else
			{
				UpdateLongStyleText(ts);
			}
		}
		
		private void UpdateShortStyleText(TimeSpan timeSpan)
		{
			// Active state is changed only when it differs, which avoids a SetActive call every
			// frame.
			if (!shortStyleWidgetGO.activeSelf) {
				shortStyleWidgetGO.SetActive(true);
			}
			
			if (longStyleWidgetGO.activeSelf) {
				longStyleWidgetGO.SetActive(false);
			}
			
			// Each label is optional; a null one is skipped.
			if (shortStyleMinutesLabel != null) {
				shortStyleMinutesLabel.text = timeSpan.Minutes.ToString("00").ConvertNarrowNumberToWideNumber();
			}
			
			if (shortStyleSecondsLabel != null) {
				shortStyleSecondsLabel.text = timeSpan.Seconds.ToString("00").ConvertNarrowNumberToWideNumber();
			}
			
			if (shortStyleSubsecondsLabel != null) {
				// The fraction of the second is multiplied by 100 and truncated: 12.237 s gives
				// 23.
				int subSec = (int)((timeSpan.TotalSeconds - (int)timeSpan.TotalSeconds) * 100d);
				shortStyleSubsecondsLabel.text = subSec.ToString("00").ConvertNarrowNumberToWideNumber();
			}
		}
		
		private void UpdateLongStyleText(TimeSpan timeSpan)
		{
			if (shortStyleWidgetGO.activeSelf) {
				shortStyleWidgetGO.SetActive(false);
			}
			
			if (!longStyleWidgetGO.activeSelf) {
				longStyleWidgetGO.SetActive(true);
			}
			
			int totalHours = (int)timeSpan.TotalHours;
			int minutes = timeSpan.Minutes;
			// 125 hours would overflow two digits, so the display shows 99 and 59.
			if (totalHours >= 100) {
				totalHours = 99;
				minutes = 59;
			}
			
			if (longStyleHoursLabel != null) {
				longStyleHoursLabel.text = totalHours.ToString("00").ConvertNarrowNumberToWideNumber();
			}
			
			if (longStyleMinutesLabel != null) {
				longStyleMinutesLabel.text = minutes.ToString("00").ConvertNarrowNumberToWideNumber();
			}
		}
	}
}
