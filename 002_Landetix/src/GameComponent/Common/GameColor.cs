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
	}
}
