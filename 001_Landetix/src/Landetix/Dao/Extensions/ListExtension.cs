/*
 * Joins the ToString form of each element of a non-generic list with a separator and wraps the
 * result in a format; a null list returns an empty string.
 */
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.Extensions {
	public static class ListExtension {
		public static string Stringify(this IList list, string format = "[{0}]", string separator = ", ") {

			if (list == null) {
				return string.Empty;
			}

			List<string> strList = new List<string>();

			foreach (var element in list) {
				strList.Add(element.ToString());
			}

			return string.Format(format, string.Join(separator, strList.ToArray()));
		}

  }
}
