/*
 * Switches a lamp's sprite between its lit and unlit indicator images.
 */
using UnityEngine;

namespace Landetix.GameComponent.Hud.CityBanner
{
	public class CityBannerLampController : GameBehaviour
	{
		public void LightOn()
		{
			GetComponent<UISprite>().spriteName = "BannerLampOn";
		}

		public void LightOff()
		{
			GetComponent<UISprite>().spriteName = "BannerLampOff";
		}
	}
}
