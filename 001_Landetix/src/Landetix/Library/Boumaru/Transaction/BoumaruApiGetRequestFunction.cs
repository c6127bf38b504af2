using System.Collections;
using System.Collections.Generic;

namespace Landetix.Library.Boumaru.Transaction
{
	public class BoumaruApiGetRequestFunction : BoumaruApiRequestFunction
	{
		public BoumaruApiGetRequestFunction (string path,
		                                     IDictionary paramsDictinary,
		                                     IDictionary cookieDictionary = null,
		                                     IDictionary headerDictionary = null
		                                    ) : base ()
		{
			// postは無し
			this.PostBytes = null;
			this.Form = null;
			
			// 各種パラメータ文字列を作る
			string paramsString = null;
			List<string> paramList = new List<string> ();
			// With a null or empty dictionary, paramsString stays null and the URL is the bare
			// path with no trailing '?'.
			if (paramsDictinary != null && paramsDictinary.Count > 0) {
				foreach (DictionaryEntry entry in paramsDictinary) {
					// Keys and values go through ToString, so a null value throws. Pairs follow
					// the dictionary's enumeration order.
					paramList.Add (string.Format ("{0}={1}",
				                              UnityEngine.WWW.EscapeURL (entry.Key.ToString ()),
				                              UnityEngine.WWW.EscapeURL (entry.Value.ToString ())));
				}
				paramsString = string.Join ("&", paramList.ToArray ());
			}
			
			
			// URL作成
			this.Url = string.Format ("{0}{1}", path, (paramsString != null) ? "?" + paramsString : string.Empty);
			this.CookieDictionary = cookieDictionary;
			this.HeaderDictionary = headerDictionary;
			// The flags start cleared; the base routine's wait step sets them again for each
			// attempt.
			this.IsTimeout = false;
			this.IsError = false;
		}
	}
}
