/*
 * Loads the list of supported characters from a JSON text resource on Awake, and then answers
 * whether a string contains any character outside that list. Awake must run before
 * HasUnsupportedString can find anything.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using System.Globalization;

namespace Landetix.GameComponent.Common.UI
{
	// 対応文字リストチェッカー
	public class UnicodeSupportChecker : GameBehaviour
	{
		private List<char> supportedUnicodeList = new List<char>();
	
		void Awake() {
			var json = Resources.Load ("Texts/SupportedUnicode") as TextAsset;
			var entries = MiniJSON.Json.Deserialize (json.text, false) as List<object>;

			foreach (var entry in entries) {
				var hex = entry.ToString();
				// Drops the first two characters of each entry, so every entry must carry a
				// two-character prefix in front of its hex digits. The parsed value is then cast
				// to a single char.
				hex = hex.Substring(2);

				int codePoint = int.Parse(hex, NumberStyles.AllowHexSpecifier);
				char c = (char)codePoint;
				supportedUnicodeList.Add(c);
			}
		}
	
		void Update () {
		}

		/// <summary>
		/// Walks the string by text elements. Any element longer than one char, such as a surrogate
		/// pair or a combining sequence, counts as unsupported without a lookup. An empty string
		/// returns false.
		/// </summary>
		public bool HasUnsupportedString(string target) {
			var textElements = StringInfo.GetTextElementEnumerator(target);
			while (textElements.MoveNext()) {
				string textElement = textElements.GetTextElement ();
				if (textElement.Length > 1) {
					return true;
				}

				if (!supportedUnicodeList.Contains (textElement [0])) {
					Debug.LogWarning ( string.Format ("error string: {0}", textElement));
					return true;
				}
			}

			return false;
		}
	}
}
