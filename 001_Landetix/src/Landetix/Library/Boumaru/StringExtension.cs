namespace Landetix.Library.Boumaru
{
	public static class StringExtension
	{
		/// <summary>
		/// The UTF-8 bytes of the text in base 64, as a basic authentication header carries them.
		/// </summary>
		public static string ToBase64String(this string text)
		{
			return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text));
		}
	}
}
