/*
 * Drives the attribute badge of a battle status frame: an NGUI sprite chosen by PawnAttribute, its
 * background and an optional strong-match icon. SetMatchType switches between the Even, Strong and
 * Weak looks. Weak restarts the sprite's own UITweeners and runs an iTween that fades the icon
 * tint toward dark grey, and ClearMathcType undoes all of it. The tint is folded into the frame
 * colour whenever colour is applied through ColorSetToWidgetsRGB.
 */
using System;
using System.Collections.Generic;
using Landetix.Model.Battle;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	public class BattleStatusPartsAttribute : BattleStatusFramePartsBase
	{
		[Serializable]
		private class AttributeIconName
		{
			public PawnAttribute attribute;
			
			public string spriteName;
		}
		
		[Serializable]
		private class AttributeIconSprite
		{
			public PawnAttribute attribute;
			
			public Sprite sprite;
		}
		
		// アイコン画像
		[SerializeField]
		private UISprite attrSprite;
		
		[SerializeField]
		private List<BattleStatusPartsAttribute.AttributeIconName> iconNameList = new List<BattleStatusPartsAttribute.AttributeIconName>();
		
		[SerializeField]
		private List<BattleStatusPartsAttribute.AttributeIconSprite> iconSpriteList = new List<BattleStatusPartsAttribute.AttributeIconSprite>();
		
		[SerializeField]
		private UISprite attrBGSprite;
		
		[SerializeField]
		private UI2DSprite attrStrongIcon;
		
		private PawnAttributeMatchType currentMatchType = PawnAttributeMatchType.Even;
		
		private static readonly Color weakColor = new Color(0.25f, 0.25f, 0.25f, 1f);
		
		/// <summary>
		/// Tint multiplied into the icon colour; OnUpdateIconColor animates it and ClearMathcType
		/// resets it.
		/// </summary>
		private Color iconColor = BattleStatusFramePartsBase.defaultColor;
		
		/// <summary>
		/// The iTween component added by the Weak fade, kept so that ClearMathcType can destroy it
		/// and stop the fade.
		/// </summary>
		private iTween iconColorTweener;
		
		public PawnAttributeMatchType CurrentMatchType
		{
			get
			{
				return this.currentMatchType;
			}
		}
		
		protected override void ColorSetToWidgetsRGB(Color setColorRGB)
		{
			// The product is doubled, so at the weak end (0.25 per channel) with a frame colour
			// channel of 1, the icon gets 0.5. The background takes the frame colour without the
			// tint.
			Color color = this.iconColor * setColorRGB * 2f;
			BattleStatusFramePartsBase.SetWidgetColorRGB(this.attrSprite, color);
			BattleStatusFramePartsBase.SetWidgetColorRGB(this.attrBGSprite, setColorRGB);
		}
		
		public void Initialize(PawnAttribute attribute)
		{
			this.SetAttribute(attribute);
			this.ResetColorRGB(0f);
		}
		
		private void SetAttribute(PawnAttribute attribute)
		{
			this.attrSprite.spriteName = this.GetIconName(attribute);
			if (this.attrStrongIcon != null)
			{
				this.attrStrongIcon.sprite2D = this.GetIconSprite(attribute);
			}
		}
		
		public void SetMatchType(PawnAttributeMatchType matchType)
		{
			// Asking for the current type returns early, so a running Weak fade is not restarted.
			if (matchType == this.currentMatchType)
			{
				return;
			}
			switch (matchType)
			{
			case PawnAttributeMatchType.Even:
				this.ClearMathcType();
				break;
			case PawnAttributeMatchType.Strong:
				this.ClearMathcType();
				if (this.attrStrongIcon != null)
				{
					this.attrStrongIcon.gameObject.SetActive(true);
				}
				break;
			case PawnAttributeMatchType.Weak:
			{
				this.ClearMathcType();
				// The fade length falls back to 0.2 seconds; when the sprite has tweeners, it
				// takes the last one's duration so both animations end together.
				float fadeTime = 0.2f;
				UITweener[] tweeners = this.attrSprite.GetComponents<UITweener>();
				foreach (UITweener uitweener in tweeners)
				{
					uitweener.tweenFactor = 0f;
					uitweener.enabled = true;
					fadeTime = uitweener.duration;
				}
				iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
				{
					"from",
					0f,
					"to",
					1f,
					"time",
					fadeTime,
					"easetype",
					iTween.EaseType.linear,
					"onupdate",
					"OnUpdateIconColor"
				}));
				this.iconColorTweener = base.GetComponent<iTween>();
				break;
			}
			}
			this.currentMatchType = matchType;
		}
		
		private void OnUpdateIconColor(float value)
		{
			// The value runs from 0 to 1 over the fade, moving the tint from the default colour to
			// weakColor and applying it at once.
			this.iconColor = Color.Lerp(BattleStatusFramePartsBase.defaultColor, BattleStatusPartsAttribute.weakColor, value);
			this.ColorSetToWidgetsRGB(this.NowColorRGB);
		}
		
		/// <summary>
		/// Restores the Even look: hides the strong icon, stops the tweeners and the fade, resets
		/// the tint and sets the scale back to 1.
		/// </summary>
		public void ClearMathcType()
		{
			if (this.attrStrongIcon != null)
			{
				this.attrStrongIcon.gameObject.SetActive(false);
			}
			UITweener[] tweeners = this.attrSprite.GetComponents<UITweener>();
			foreach (UITweener uitweener in tweeners)
			{
				uitweener.enabled = false;
			}
			if (this.iconColorTweener != null)
			{
				UnityEngine.Object.Destroy(this.iconColorTweener);
				this.iconColorTweener = null;
			}
			this.iconColor = BattleStatusFramePartsBase.defaultColor;
			this.ColorSetToWidgetsRGB(this.NowColorRGB);
			this.attrSprite.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
			this.currentMatchType = PawnAttributeMatchType.Even;
		}
		
		/// <summary>
		/// Returns null when no row matches the attribute.
		/// </summary>
		private string GetIconName(PawnAttribute attribute)
		{
			BattleStatusPartsAttribute.AttributeIconName attributeIconName = this.iconNameList.Find((BattleStatusPartsAttribute.AttributeIconName x) => x.attribute == attribute);
			if (attributeIconName != null)
			{
				return attributeIconName.spriteName;
			}
			return null;
		}
		
		private Sprite GetIconSprite(PawnAttribute attribute)
		{
			BattleStatusPartsAttribute.AttributeIconSprite attributeIconSprite = this.iconSpriteList.Find((BattleStatusPartsAttribute.AttributeIconSprite x) => x.attribute == attribute);
			if (attributeIconSprite != null)
			{
				return attributeIconSprite.sprite;
			}
			return null;
		}
	}
}
