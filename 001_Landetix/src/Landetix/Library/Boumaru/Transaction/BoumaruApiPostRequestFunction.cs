/*
 * Builds a POST request in one of two ways: from a dictionary whose entries become WWWForm fields,
 * or from a raw string encoded as UTF-8 bytes. The base request routine sends PostBytes when it is
 * set and the form data otherwise. For that reason each constructor fills exactly one of the two
 * fields and nulls the other.
 */
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Library.Boumaru.Transaction
{
	public class BoumaruApiPostRequestFunction : BoumaruApiRequestFunction
	{
		
		public BoumaruApiPostRequestFunction (string path,
		                                      IDictionary postDictionary,
		                                      IDictionary cookieDictionary = null, 
		                                      IDictionary headerDictionary = null ) : base ()
		{
			this.Url = path;
			this.PostBytes = null;
			
			this.Form = new UnityEngine.WWWForm();
			// Values go through ToString, so a null value throws before the request is built.
			if (postDictionary != null && postDictionary.Count > 0) {
				foreach (DictionaryEntry entry in postDictionary) {
					this.Form.AddField (entry.Key.ToString(), entry.Value.ToString());
				}
			} else {
				//postがnullだとWWWがPOSTと認識しないので、適当に空データを作る
				this.Form.AddField (string.Empty, string.Empty);
			}

			this.CookieDictionary = cookieDictionary;
			this.HeaderDictionary = headerDictionary;
			this.IsTimeout = false;
			this.IsError = false;		
		}
		
		/// <summary>
		/// Raw-body variant: the string is sent as it is, for example as a JSON text, and the same
		/// bytes are decoded back for the request digest.
		/// </summary>
		public BoumaruApiPostRequestFunction (string path,
		                                      string postData,
		                                      IDictionary cookieDictionary = null,
		                                      IDictionary headerDictionary = null) : base()
		{
			this.Url = path;
			this.Form = null;
			// A null postData makes GetBytes throw ArgumentNullException.
			this.PostBytes = System.Text.Encoding.UTF8.GetBytes (postData);

			this.CookieDictionary = cookieDictionary;
			this.HeaderDictionary = headerDictionary;
			this.IsTimeout = false;
			this.IsError = false;
		}
	}
}
