/*
 * Job for a POST request to a path, with the body given either as a dictionary or as a raw string.
 * Each constructor builds the matching BoumaruApiPostRequestFunction, keeps it for the base
 * Timeout and PostSessionIfUnauthorized properties, and passes it to Initialized.
 */
using System.Collections;

namespace Landetix.Library.Boumaru.Transaction {
	public class BoumaruApiPostRequestJob : BoumaruApiRequestJob {
		public BoumaruApiPostRequestJob(string path, IDictionary postDictionary, IDictionary cookieDictionary = null, IDictionary headerDictionary = null) {
			BoumaruApiPostRequestFunction boumaruApiPostRequestFunction = new BoumaruApiPostRequestFunction(path, postDictionary, cookieDictionary, headerDictionary);
			this.BoumaruApiRequestFunction = boumaruApiPostRequestFunction;
			this.Initialized(boumaruApiPostRequestFunction, "BoumaruApiPostRequestJob");
		}

		/// <summary>
		/// A literal null body is ambiguous between the two constructors and does not compile; cast
		/// it to the intended type.
		/// </summary>
		public BoumaruApiPostRequestJob(string path, string postData, IDictionary cookieDictionary = null, IDictionary headerDictionary = null) {
			BoumaruApiPostRequestFunction boumaruApiPostRequestFunction = new BoumaruApiPostRequestFunction(path, postData, cookieDictionary, headerDictionary);
			this.BoumaruApiRequestFunction = boumaruApiPostRequestFunction;
			this.Initialized(boumaruApiPostRequestFunction, "BoumaruApiPostRequestJob");
		}
	}
}
