namespace Landetix.GameComponent.Common
{
	public static class Constants
	{
		/// <summary> The line break of the debug texts. </summary>
		public const string NL = "\n";
	}
}
