/*
 * A GameButton with an optional UILabel; LabelText reads as empty and ignores writes when no label
 * is set.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	public class UIFontButton : GameButton
	{
		[SerializeField] UILabel label;

		public UILabel Label
		{
			get { return label; }
		}

		public string LabelText
		{
			get
			{
				return (label != null) ? label.text : string.Empty;
			}
			set
			{
				if (label != null)
				{
					label.text = value;
				}
			}
		}
		
	}
}
