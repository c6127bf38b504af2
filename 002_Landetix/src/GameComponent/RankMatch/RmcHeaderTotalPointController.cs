/*
 * Shows the player's total point as a count-up label capped at 99999, next to a label of leading
 * zeros. Above the cap, both labels give way to a separate over-maximum object. Setup sets the
 * value at once and ChangePoint animates toward it. LateUpdate keeps the zeros label in step with
 * the counting value every frame.
 */
using Landetix.GameComponent.Common.UI;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcHeaderTotalPointController : GameBehaviour
	{
		private const uint MaxPoint = 99999;
		
		[SerializeField]
		private UILabel backgroundZerosLabel;
		
		[SerializeField]
		private CountupUILabel pointLabel;
		
		[SerializeField]
		private GameObject pointOverMaxLabelGO;
		
		private int lastValue;
		
		private int lastZerosLabelLength;
		
		public void Setup(uint initialPoint)
		{
			bool isOverMaxPoint = initialPoint > MaxPoint;
			RefreshPointLabelGOs(isOverMaxPoint);
			
			int settablePoint = Mathf.Clamp((int)initialPoint, 0, 99999);
			pointLabel.SetValueWithoutAnimation(settablePoint);
			// A value of -1 never matches, so the next LateUpdate rebuilds the zeros label.
			lastValue = -1;
			lastZerosLabelLength = -1;
		}
		
		public void ChangePoint(uint newPoint)
		{
			bool isOverMaxPoint = newPoint > MaxPoint;
			RefreshPointLabelGOs(isOverMaxPoint);
			
			int changablePoint = Mathf.Clamp((int)newPoint, 0, 99999);
			pointLabel.SetValue(changablePoint, true);
		}
		
		private void RefreshPointLabelGOs(bool isOverMaxPoint)
		{
			if (isOverMaxPoint)
			{
				pointOverMaxLabelGO.SetActive(true);
				pointLabel.gameObject.SetActive(false);
				backgroundZerosLabel.gameObject.SetActive(false);
			}
			else
			{
				pointOverMaxLabelGO.SetActive(false);
				pointLabel.gameObject.SetActive(true);
				backgroundZerosLabel.gameObject.SetActive(true);
			}
		}
		
		
		private void LateUpdate()
		{
			if (lastValue != pointLabel.Value)
			{
				RefreshZerosLabel();
				lastValue = Mathf.RoundToInt((float)pointLabel.Value);
			}
		}
		
		private void RefreshZerosLabel()
		{
			int value = Mathf.RoundToInt((float)pointLabel.Value);
			// The zeros pad the display to five digits: 42 gives 3 zeros, so 00042 is shown, and 0
			// gives 4. The text is rewritten only when that count changes.
			int zerosLabelLength = 5 - value.ToString("0").Length; 
			zerosLabelLength = Mathf.Clamp(zerosLabelLength, 0, 5);
			
			if (lastZerosLabelLength != zerosLabelLength)
			{
				backgroundZerosLabel.text = new string('0', zerosLabelLength);
				lastZerosLabelLength = zerosLabelLength;
			}
		}
	}
}
