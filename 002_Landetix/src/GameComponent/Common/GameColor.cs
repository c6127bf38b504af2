using UnityEngine;

namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// The game's text colours.
	/// </summary>
	public static class GameColor
	{
		/// <summary>
		/// Colours as the hex codes of the UI's coloured text ("[ff0000]red[-]").
		/// </summary>
		public static class Hex
		{
			public const string Black = "000000";
			public const string Red = "ff0000";
			public const string White = "ffffff";
			public const string Yellow = "ffff00";
		}

		/// <summary>
		/// The deck unit's total labels when the prospect equals the total (green and red mark a
		/// rise and a fall): plain white text with a black outline.
		/// </summary>
		public static class Deck
		{
			public static readonly Color TotalLifeColor = Color.white;
			public static readonly Color TotalLifeOutlineColor = Color.black;
			public static readonly Color TotalAttackColor = Color.white;
			public static readonly Color TotalAttackOutlineColor = Color.black;
			public static readonly Color TotalDefenseColor = Color.white;
			public static readonly Color TotalDefenseOutlineColor = Color.black;
			public static readonly Color TotalWisdomColor = Color.white;
			public static readonly Color TotalWisdomOutlineColor = Color.black;
		}
	}
}
