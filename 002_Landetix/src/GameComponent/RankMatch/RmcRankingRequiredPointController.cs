/*
 * Shows a required point total as one digit sprite per decimal place, plus a localized
 * grade-difference label.
 */
using TeldaRel.Localize;
using Landetix.Library;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcRankingRequiredPointController : GameBehaviour
	{
		[SerializeField]
		private UISprite[] sprites = null;
		
		[SerializeField]
		private UILabel diffGradeLabel = null;
		
		
		public void Setup(uint requiredPoint, int targetDiffGrade)
		{
			int remainingValue = (int)requiredPoint;
			
			// sprites[i] gets the digit for 10^i, working from the highest place down: with three
			// sprites, 507 gives 5, 0, 7.
			for (int i = sprites.Length - 1; i >= 0; i--) {
				int divider = Mathf.RoundToInt(Mathf.Pow(10, i));
				int result = (int)(remainingValue / divider);
				sprites[i].spriteName = result.ToString();
				remainingValue = remainingValue % divider;
			}
			
			diffGradeLabel.text = Text.Get(string.Format("rmc.diff_grade_{0}", targetDiffGrade));
		}
	}
}
