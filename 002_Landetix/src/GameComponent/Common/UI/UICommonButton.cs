/*
 * Sets a button's normal sprite from a ButtonType value. Rebuild indexes SpriteName by the enum's
 * ordinal.
 */
using System;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	public class UICommonButton : UISimpleButton
	{
		[SerializeField] ButtonType type;


		/// <summary>
		/// Entry i belongs to ButtonType value i, for example Back (4) maps to "ButtonBack", so the
		/// order must match the enum.
		/// </summary>
		static string[] SpriteName = new string[]{
			"ButtonYes",
			"ButtonNo",
			"ButtonComplete",
			"ButtonDecide",
			"ButtonBack",
			"ButtonCancel",
			"ButtonClose"
		};

		public ButtonType Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
				Rebuild();
			}
		}

		public override void Rebuild()
		{
			var button = Button;
			var spName = SpriteName[(int)type];
			button.normalSprite = spName;
			base.Rebuild();
		}

		public enum  ButtonType
		{
			Yes,
			No,
			Complete,
			Decide,
			Back,
			Cancel,
			Close,
		}
	}
}
