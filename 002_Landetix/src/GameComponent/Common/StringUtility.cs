using Landetix.Library;

namespace Landetix.GameComponent.Common
{
	public static class StringUtility
	{
		/// <summary> The text with its digits 0-9 written as full-width digits. </summary>
		public static string ConvertHalfSizeNumericToFullSize(string text)
		{
			return text.ConvertNarrowNumberToWideNumber();
		}
	}
}
