using System.Collections.Generic;
using System.Linq;

namespace Landetix.Library
{
	public static class CollectionExtension
	{
		public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
		{
			return source == null || !source.Any();
		}

		/// <summary> The items as text, with the separator between them: [5, 9] gives "5,9" for ",". </summary>
		public static string Join<T>(this IEnumerable<T> source, string separator)
		{
			return string.Join(separator, source.Select(item => item.ToString()).ToArray());
		}
	}
}
