using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// The game's label settings: the font colours by name.
	/// </summary>
	public static class GameLabelSetting
	{
		public class LabelColor
		{
			public Color color;

			public LabelColor(Color color)
			{
				this.color = color;
			}
		}

		public static readonly Dictionary<string, LabelColor> FontColor = new Dictionary<string, LabelColor>
		{
			{ "red", new LabelColor(Color.red) },
			{ "white", new LabelColor(Color.white) },
		};
	}
}
