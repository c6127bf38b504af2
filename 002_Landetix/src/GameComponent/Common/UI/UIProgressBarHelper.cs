/*
 * Hides the foreground widget of the progress bar raising the value-change event while its value
 * is zero, and shows it otherwise.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	[ExecuteInEditMode]
	public class UIProgressBarHelper : GameBehaviour
	{
		/// <summary>
		///  progressBarのvalueが変わったら、foregroundWidgetをオンオフする。 
		/// </summary>
		public void OnSliderValueChanged()
		{
			if (UIProgressBar.current != null)
			{
				if (UIProgressBar.current.value == 0f) 
				{
					UIProgressBar.current.foregroundWidget.gameObject.SetActive(false);
				}
				else
				{
					UIProgressBar.current.foregroundWidget.gameObject.SetActive(true);;
				}
			}
		}
	}
}
