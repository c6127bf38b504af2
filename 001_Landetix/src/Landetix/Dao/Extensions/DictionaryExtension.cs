using System;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.Extensions {

	/// <summary>
	/// Helpers that read typed lists and dictionaries out of a boxed key-to-object tree and write
	/// them back, each with its own policy for missing keys, nulls and empty collections.
	/// </summary>
	public static class DictionaryExtension {
		/// <summary>
		/// Convert the list of dictionary values to list of objects. converter will be applied to each values
		/// </summary>
		/// <returns>The list.</returns>
		/// <param name="dict">source dictionary for convert.</param>
		/// <param name="key">key of dictionary that corresponds to list objects.</param>
		/// <param name="converter">Converter. function which must take dictionary value, and return designated type object. convert dictionary value to object for list</param>
		/// <param name="convertMissingKeyType">ConvertMissingKeyType, null or blank</param>
		/// <param name="convertEmptyType">ConvertEmptyType. null or blank</param>
		/// <typeparam name="TOut">The 1st type parameter.</typeparam>
		public static List<TOut> ConvertList<TOut>(this IDictionary dict, string key, Func<object, TOut> converter, ConvertMissingKeyType convertMissingKeyType = ConvertMissingKeyType.Null, ConvertEmptyType convertEmptyType = ConvertEmptyType.Empty) {
      
			// A missing key is its own case: convertMissingKeyType alone decides between null and
			// an empty list, whatever convertEmptyType says.
			if (!dict.Contains(key)) {
				if (convertMissingKeyType == ConvertMissingKeyType.Null) {
					return null;
				} else {
          		return new List<TOut>();
				}
			}

        // Only a List<object> is accepted; a null value or any other collection type falls through
        // to the empty policy below.
        List<object> boxedList = dict[key] as List<object>;

        if (boxedList == null) {
			if (convertEmptyType == ConvertEmptyType.Null) {
				return null;
			} else {
				return new List<TOut>();
			}
        }

        List<TOut> convertedList = new List<TOut>();
        // Every element goes through converter, nulls included, so the converter must handle null
        // entries itself.
        foreach (object element in boxedList) {
          convertedList.Add(converter(element));
		}

		// A present but empty list is treated like a non-list value under the Null policy, so
		// callers see null rather than an empty list.
		if (convertedList.Count == 0 && convertEmptyType == ConvertEmptyType.Null) {
			return null;
		}
				
		return convertedList;
      }

		/// <summary>
		/// Converts the child dictionary stored under key. if key is missing, the result depends on convertMissingKeyType: [Null] returns null, [Empty] returns an empty dictionary. if the child is not a dictionary or has no elements, the result depends on convertEmptyType.
		/// </summary>
		/// <returns>The dictionary.</returns>
		/// <param name="sourceDict">source dictionary for convert.</param>
		/// <param name="key">dictionary has other source dictionary as its child. parameter key is that child.</param>
		/// <param name="keyConverter">Converter. convert child's each key function.</param>
		/// <param name="valueConverter">Converter. convert child's each value function.</param>
		/// <param name="convertMissingKeyType">Convert missing key type.</param>
		/// <param name="convertEmptyType">Convert empty type.</param>
		/// <typeparam name="TOutKey">The 1st type parameter.</typeparam>
		/// <typeparam name="TOutValue">The 2nd type parameter.</typeparam>
    public static Dictionary<TOutKey, TOutValue> ConvertDictionary<TOutKey, TOutValue>(this IDictionary sourceDict, string key, Func<string, TOutKey> keyConverter, Func<object, TOutValue> valueConverter, ConvertMissingKeyType convertMissingKeyType = ConvertMissingKeyType.Null, ConvertEmptyType convertEmptyType = ConvertEmptyType.Empty) {
      // A missing key follows convertMissingKeyType only, as in ConvertList.
      if (!sourceDict.Contains(key)) {
		if (convertMissingKeyType == ConvertMissingKeyType.Null) {
				return null;
			} else {
				return new Dictionary<TOutKey, TOutValue>();
			}
      }
    
      // Only a Dictionary<string, object> child is accepted; other dictionary types are treated as
      // empty.
      Dictionary<string, object> boxedDict = sourceDict[key] as Dictionary<string, object>;
			
			if (boxedDict == null) {
				if (convertEmptyType == ConvertEmptyType.Null) {
					return null;
				} else {
					return new Dictionary<TOutKey, TOutValue>();
				}
			}
    
    	Dictionary<TOutKey, TOutValue> convertedDict = new Dictionary<TOutKey, TOutValue>();
    		
		foreach (KeyValuePair<string, object> pair in boxedDict) {
        	// Two source keys can convert to the same key; only the first one met survives and
        	// later values are dropped, which depends on the source enumeration order.
        	TOutKey convertedKey = keyConverter(pair.Key);
        	
        	if (!convertedDict.ContainsKey(convertedKey)) {
        		// keyConverter runs a second time here, so it should give the same result for the
        		// same input.
        		convertedDict.Add(keyConverter(pair.Key), valueConverter(pair.Value));
			}
      	}
      
			// An empty child, or one whose pairs all collided into nothing, gives null under the
			// Null policy.
			if (convertedDict.Count == 0 && convertEmptyType == ConvertEmptyType.Null) {
				return null;
			}
			
      return convertedDict;
    }
    
		
		/// <summary>
		/// Add the list of value to dictionary. converter will be applied to each values
		/// </summary>
		/// <param name="sourceObject">Source object.</param>
		/// <param name="key">key of target dictionary for store list</param>
		/// <param name="list">values of list.</param>
		/// <param name="converter">Converter. function which must take dictionary value, and return designated type object. conbert list of object to dictionary value as obj</param>
		/// <typeparam name="TIn">The 1st type parameter.</typeparam>
		public static void AddList<TIn>(this object sourceObject, string key, List<TIn> list, Func<TIn, object> converter, SetNullType setNullType = SetNullType.Null, SetEmptyType setEmptyType = SetEmptyType.Empty) {
			// Anything that is not an IDictionary is ignored silently, so a wrong target writes
			// nothing and throws nothing.
			IDictionary targetDict = sourceObject as IDictionary;
			
			if (targetDict == null) {
				return;
			}
			
			// list is null
			if (list == null) {
				// Under any other setNullType value the key is left untouched, keeping its old
				// value.
				if (setNullType == SetNullType.Null) {
					targetDict[key] = null;
				} else if (setNullType == SetNullType.Empty) {
					targetDict[key] = new List<object>();
				}
				
				return;
			}
			
			// non-null , but list is empty
			if (list.Count == 0) {
				// As with null, any other setEmptyType value leaves the existing entry in place.
				if (setEmptyType == SetEmptyType.Null) {
					targetDict[key] = null;
				} else if (setEmptyType == SetEmptyType.Empty) {
					targetDict[key] = new List<object>();
				}
				
				return;
			}
			
      // Results are stored as List<object>, the shape ConvertList reads back.
      List<object> convertedList = new List<object>();
      
      foreach (TIn element in list) {
        convertedList.Add(converter(element));
      }
			
			targetDict[key] = convertedList;
      }


		/// <summary>
		/// Add the dictionary to target dictionary. keyConverter and valueConverter will be applied to each pair. if converted keys collide, the first one is kept.
		/// </summary>
		/// <param name="sourceObject">Source object.</param>
		/// <param name="key">Key.</param>
		/// <param name="dict">Dict.</param>
		/// <param name="keyConverter">Key converter.</param>
		/// <param name="valueConverter">Value converter.</param>
		/// <typeparam name="TInKey">The 1st type parameter.</typeparam>
		/// <typeparam name="TInValue">The 2nd type parameter.</typeparam>
		public static void AddDictionary<TInKey, TInValue>(this object sourceObject, string key, Dictionary<TInKey, TInValue> dict, Func<TInKey, string> keyConverter, Func<TInValue, object> valueConverter, SetNullType setNullType = SetNullType.Null, SetEmptyType setEmptyType = SetEmptyType.Empty) {
			// Non-dictionary targets are skipped silently, as in AddList.
			IDictionary targetDict = sourceObject as IDictionary;
			
			if (targetDict == null) {
				return;
			}
			
			// dict is null
			if (dict == null) {
				// Under any other setNullType value the existing entry is kept.
				if (setNullType == SetNullType.Null) {
					targetDict[key] = null;
				} else if (setNullType == SetNullType.Empty) {
					targetDict[key] = new Dictionary<string, object>();
				}
				
				return;
			}
			
			// non-null , but no elements
			if (dict.Count == 0) {
				// Under any other setEmptyType value the existing entry is kept.
				if (setEmptyType == SetEmptyType.Null) {
					targetDict[key] = null;
				} else if (setEmptyType == SetEmptyType.Empty) {
					targetDict[key] = new Dictionary<string, object>();
				}
				
				return;
			}

			// create converted dictionary
      Dictionary<string, object> convertedDict = new Dictionary<string, object>();
        
	  foreach (KeyValuePair<TInKey, TInValue> pair in dict) {
    	string convertedKey = keyConverter(pair.Key);
    	
    	// When converted keys collide, the first pair wins; for example, keys 1 and "1" that both
    	// convert to "1" keep the value of whichever comes first.
    	if (!convertedDict.ContainsKey(convertedKey)) {
    		convertedDict.Add(convertedKey, valueConverter(pair.Value));
		}
      }

			// set value to targetDict
			targetDict[key] = convertedDict;
		}

		/// <summary>
		/// Formats the pairs as "{a=1, b=2}" by default; the doubled braces in format stand for
		/// literal braces around the joined pairs.
		/// </summary>
		public static string Stringify<TKey, TVal>(this Dictionary<TKey, TVal> dict, string format = "{{{0}}}", string keyValuePairFormat = "{0}={1}", string separator = ", ") {

			if (dict == null) {
				return string.Empty;
			}

			List<string> strList = new List<string>();

			foreach (KeyValuePair<TKey, TVal> pair in dict) {
				// A null key or value throws here, since ToString is called on it directly.
				strList.Add(string.Format(keyValuePairFormat, pair.Key.ToString(), pair.Value.ToString()));
			}

			return string.Format(format, string.Join(separator, strList.ToArray()));
		}
  }
}
