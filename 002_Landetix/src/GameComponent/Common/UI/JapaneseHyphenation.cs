using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// Breaks the text of the UILabel beside it into lines by the Japanese rules: a line holds as
	/// many full-width characters as the label's width takes, no line starts with a closing mark,
	/// a small kana or a long vowel mark, and none ends with an opening bracket; the character that
	/// would break a rule goes down to the next line.
	/// </summary>
	[RequireComponent(typeof(UILabel))]
	public class JapaneseHyphenation : GameBehaviour
	{
		private const string NotAtLineHead = "、。，．,.・：；:;？！?!ー～…」』）)】〉》〕］]｝}ぁぃぅぇぉっゃゅょゎァィゥェォッャュョヮヵヶ";

		private const string NotAtLineEnd = "「『（(【〈《〔［[｛{";

		private string rawText = string.Empty;

		public string text
		{
			get { return rawText; }
			set
			{
				rawText = value ?? string.Empty;
				UILabel label = GetComponent<UILabel>();
				int perLine = Mathf.Max(1, (label.width + label.spacingX) / Mathf.Max(1, label.fontSize + label.spacingX));
				label.text = Hyphenate(rawText, perLine);
			}
		}

		public static string Hyphenate(string source, int perLine)
		{
			List<string> lines = new List<string>();
			foreach (string paragraph in source.Split('\n'))
			{
				string rest = paragraph;
				while (rest.Length > perLine)
				{
					int cut = perLine;
					while (cut > 1 && (NotAtLineHead.IndexOf(rest[cut]) >= 0 || NotAtLineEnd.IndexOf(rest[cut - 1]) >= 0))
					{
						cut--;
					}
					lines.Add(rest.Substring(0, cut));
					rest = rest.Substring(cut);
				}
				lines.Add(rest);
			}
			return string.Join("\n", lines.ToArray());
		}
	}
}
