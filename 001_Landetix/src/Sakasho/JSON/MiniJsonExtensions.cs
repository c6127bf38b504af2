using System.Collections;

namespace Sakasho.JSON
{
	/// <summary>
	/// Shortcuts over MiniJSON for the shapes callers expect.
	/// </summary>
	public static class MiniJsonExtensions
	{
		/// <summary>
		/// The JSON object in json; null when json is not JSON or holds no object.
		/// </summary>
		public static Hashtable hashtableFromJson(this string json)
		{
			return MiniJSON.jsonDecode(json) as Hashtable;
		}
	}
}
