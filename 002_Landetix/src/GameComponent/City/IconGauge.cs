/*
 * Maps a value onto the gauge sprite's fill linearly between minValue and maxValue; e.g. min 0.1,
 * max 0.9 and value 0.5 give 0.5.
 */
using UnityEngine;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.City
{
	public class IconGauge : GameBehaviour
	{
		[SerializeField]
		private UISprite gauge;
		[SerializeField]
		private float minValue;
		[SerializeField]
		private float maxValue;
		
		public void SetValue(float value)
		{
			gauge.fillAmount = minValue + (maxValue - minValue) * value;
		}
	}

}
