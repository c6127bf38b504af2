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
	}
}
