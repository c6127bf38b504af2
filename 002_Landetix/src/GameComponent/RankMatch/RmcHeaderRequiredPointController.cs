/*
 * Shows how far the player is from the next grade change. Setup makes the panel transparent. Show
 * fills either the normal point display or the highest-grade display and fades it in over 0.3 s.
 * Hide fades it out.
 */
using Landetix.Library;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcHeaderRequiredPointController : GameBehaviour
	{
		#region Serialize
		
		[SerializeField]
		private UILabel normalGradeChangeLabel;
		
		[SerializeField]
		private UILabel highestGradeChangeLabel;
		
		[SerializeField]
		private UILabel pointLabel;
		
		[SerializeField]
		private GameObject alphaChangeGO;
		
		[SerializeField]
		private GameObject normalIndicatorGO;
		
		[SerializeField]
		private GameObject highestGradeChangeIndicatorGO;
		#endregion
		#region Public Function
		
		public void Setup()
		{
			alphaChangeGO.GetComponent<UIWidget>().alpha = 0;
		}
		
		public void Show(int nextGradeChange, uint requiredPoint = 0)
		{
			// The localisation key carries the signed grade change: -1 gives rmc.diff_grade_-1.
			string key = string.Format("rmc.diff_grade_{0}", nextGradeChange.ToString());
			string label = TeldaRel.Localize.Text.Get(key);
			
			if (requiredPoint == 0)
			{
				normalIndicatorGO.SetActive(false);
				highestGradeChangeIndicatorGO.SetActive(true);
				highestGradeChangeLabel.text = label;
			}
			else
			{
				normalIndicatorGO.SetActive(true);
				highestGradeChangeIndicatorGO.SetActive(false);
				normalGradeChangeLabel.text = label;
				// Points are capped at 9999 and padded to four digits, so 42 becomes 0042 before
				// ConvertNarrowNumberToWideNumber runs.
				requiredPoint = (uint)Mathf.Clamp((int)requiredPoint, 0, 9999);
				pointLabel.text = requiredPoint.ToString("0000").ConvertNarrowNumberToWideNumber();
			}
			
			TweenAlpha.Begin(alphaChangeGO, 0.3f, 1f);
		}
		
		public void Hide()
		{
			TweenAlpha.Begin(alphaChangeGO, 0.3f, 0.0f);
		}
		#endregion
	}
}
