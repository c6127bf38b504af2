using System.Text;

namespace Landetix.Library
{
	public static class StringExtension
	{
		/// <summary> The text with its digits 0-9 written as full-width digits (０-９). </summary>
		public static string ConvertNarrowNumberToWideNumber(this string text)
		{
			StringBuilder builder = new StringBuilder(text.Length);
			foreach (char c in text)
			{
				builder.Append(c >= '0' && c <= '9' ? (char)('０' + (c - '0')) : c);
			}
			return builder.ToString();
		}
	}
}
