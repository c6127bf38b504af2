using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// One entry of a UISwitchingSprite's cycle: the sprite and where it sits.
	/// </summary>
	public class SwitchingSprite
	{
		public UIAtlas Atlas { get; set; }

		public string SpriteName { get; set; }

		public Vector3? LocalPosition { get; set; }
	}
}
