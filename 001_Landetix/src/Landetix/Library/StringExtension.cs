using System.Text;

namespace Landetix.Library
{
	public static class StringExtension
	{
		/// <summary>
		/// Turns the narrow digits 0-9 into their full-width forms; every other character stays.
		/// </summary>
		public static string ConvertNarrowNumberToWideNumber(this string text)
		{
			StringBuilder builder = new StringBuilder(text.Length);
			foreach (char c in text)
			{
				builder.Append(c >= '0' && c <= '9' ? (char)('\uFF10' + (c - '0')) : c);
			}
			return builder.ToString();
		}
	}
}
