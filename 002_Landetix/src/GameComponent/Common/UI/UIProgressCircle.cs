/*
 * Copies the value of the progress bar raising the value-change event into the foreground sprite's
 * fillAmount.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	[ExecuteInEditMode]
	[RequireComponent (typeof(UIProgressBar))]
	public class UIProgressCircle : GameBehaviour
	{
		[SerializeField] UISprite foreground;
		
		/// <summary>
		/// progressValuをスライダーの値に割り当てる。
		/// </summary>
		public void OnSliderValueChanged()
		{
			if (UIProgressBar.current != null)
			{
				foreground.fillAmount = UIProgressBar.current.value;

			}
		}
	}
}
