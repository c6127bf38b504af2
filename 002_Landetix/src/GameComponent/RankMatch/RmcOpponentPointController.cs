/*
 * Shows the opponent's point as a count-up label. Show sets the value at once and resets the
 * gradient to the serialized initial colors. ChangePoint resets the colors, counts up to the new
 * value and plays the PointColorChange clip.
 */
using Landetix.GameComponent.Common.UI;
using Landetix.Library;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcOpponentPointController : GameBehaviour
	{
		[SerializeField]
		private CountupUILabel pointLabel;
		
		[SerializeField]
		private Animation pointLabelColorAnim;

		[SerializeField]
		private Color initialTopColor = Color.yellow;

		[SerializeField]
		private Color initialBottomColor = Color.yellow;
		
		public void Show(uint point)
		{
			pointLabel.SetValueWithoutAnimation(point);
			SetInitialColor();
		}

		private void SetInitialColor()
		{
			var animColor = pointLabel.GetComponent<AnimatedLabelGradientColor>();
			animColor.gradientTopColor = initialTopColor;
			animColor.gradientBottomColor = initialBottomColor;
		}

		public void ChangePoint(uint newPoint)
		{
			SetInitialColor();
			pointLabel.SetValue(newPoint, true);
			pointLabelColorAnim.Play("PointColorChange");
		}
	}
}
