/*
 * Job for a GET request to a path. It builds a BoumaruApiGetRequestFunction from the optional
 * parameter, cookie and header dictionaries, keeps it for the base Timeout and
 * PostSessionIfUnauthorized properties, and initializes with it.
 */
using System.Collections;

namespace Landetix.Library.Boumaru.Transaction {
	public class BoumaruApiGetRequestJob : BoumaruApiRequestJob {
		public BoumaruApiGetRequestJob(string path, IDictionary paramsDictionary = null, IDictionary cookieDictionary = null, IDictionary headerDictionary = null) {
			BoumaruApiGetRequestFunction boumaruApiGetRequestFunction = new BoumaruApiGetRequestFunction(path, paramsDictionary, cookieDictionary, headerDictionary);
			this.BoumaruApiRequestFunction = boumaruApiGetRequestFunction;
			this.Initialized(boumaruApiGetRequestFunction, "BoumaruApiGetRequestJob");
		}
	}
}
