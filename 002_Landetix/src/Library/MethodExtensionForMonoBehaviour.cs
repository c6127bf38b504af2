using System.Collections.Generic;
using System.Linq;

namespace Landetix.Library
{
	/// <summary> The game's helper methods, called as extensions or by the class name. </summary>
	public static class MethodExtensionForMonoBehaviour
	{
		public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
		{
			return source == null || !source.Any();
		}

		/// <summary> Whether the character takes two bytes in Shift_JIS: neither ASCII nor a half-width katakana. </summary>
		public static bool IsChar2Byte(char c)
		{
			return !(c <= '\u007f' || (c >= '\uff61' && c <= '\uff9f'));
		}

		/// <summary> The items as text, with the separator between them: [5, 9] gives "5,9" for ",". </summary>
		public static string Join<T>(this IEnumerable<T> source, string separator)
		{
			return string.Join(separator, source.Select(item => item.ToString()).ToArray());
		}
	}
}
