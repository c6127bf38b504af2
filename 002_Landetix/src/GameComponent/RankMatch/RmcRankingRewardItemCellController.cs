/*
 * Fills one reward row with an item icon, name and count, styled for either a mid-term or a daily
 * reward. Mid-term rows use the plain background and a stamp or mark sprite chosen by acquisition
 * state, with a yellow or white name gradient. Daily rows hide the mark, use the tintable
 * background and color it by grade change.
 */
using System;
using Landetix.GameComponent.Common.UI;
using Landetix.Library;
using Landetix.Model.Inventory;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcRankingRewardItemCellController : GameBehaviour
	{
		[SerializeField]
		private ItemIcon itemIcon = null;
		
		[SerializeField]
		private UILabel itemNameLabel = null;
		
		[SerializeField]
		private UILabel itemNumLabel = null;
		
		[SerializeField]
		private UISprite markSprite = null;
		
		[SerializeField]
		private UISprite bgSprite = null;
		
		
		public void SetupMidTermReward(
			IItem item,
			int num,
			RmcRewardAcquisitionState acquisitionState)
		{
			itemIcon.Initialize(item, ItemIcon.ShowType.Opend);
			itemIcon.SetScale(ItemIcon.ScaleType.Size90);
			// After the icon is rescaled to Size90, a character icon child, if one is present, is
			// told to resync its attribute scale.
			CharacterItemIcon characterIcon = itemIcon.GetComponentInChildren<CharacterItemIcon>();
			if (characterIcon != null) {
				characterIcon.SyncAttributeScale();
			}
			
			itemNameLabel.text = item.ItemName;
			itemNumLabel.text = num.ToString();
			bgSprite.spriteName = "RMRewardListItemBG";
			
			switch (acquisitionState)
			{
				// Unknown clears the mark and uses the yellow name gradient; received and missed
				// rows use white with their own mark.
				case RmcRewardAcquisitionState.Unknown:
					markSprite.spriteName = string.Empty;
					SetupItemNameYellowColor();
				break;
				
				case RmcRewardAcquisitionState.Received:
					markSprite.spriteName = "RewardGetStamp";
					SetupItemNameWhiteColor();
				break;
				
				case RmcRewardAcquisitionState.Missed:
					markSprite.spriteName = "RewardMissMark";
					SetupItemNameWhiteColor();
				break;
				
				// Any other state throws, so new enum members must be added to this switch.
				default:
					throw new ArgumentException(
						string.Format("Unhandled AcquisitionState:{0}!",
							acquisitionState));
			}
		}
		
		public void SetupDailyReward(
			IItem item,
			int num,
			int gradeChange
		)
		{
			itemIcon.Initialize(item, ItemIcon.ShowType.Opend);
			itemIcon.SetScale(ItemIcon.ScaleType.Size90);
			CharacterItemIcon characterIcon = itemIcon.GetComponentInChildren<CharacterItemIcon>();
			if (characterIcon != null) {
				characterIcon.SyncAttributeScale();
			}
			
			itemNameLabel.text = item.ItemName;
			itemNumLabel.text = num.ToString();
			SetupItemNameWhiteColor();
			
			markSprite.gameObject.SetActive(false);
			bgSprite.spriteName = "RMRewardListItemBGcolor";
			// Grade changes 0 to 3 each pick a fixed tint; any other value only logs an error and
			// leaves the previous color on the sprite.
			switch (gradeChange)
			{
				case 0:
					bgSprite.color = new Color(188f / 255f, 228f / 255f, 236f / 255f);
					break;
				
				case 1:
					bgSprite.color = new Color(213f / 255f, 236f / 255f, 188f / 255f);
					break;
				
				case 2:
					bgSprite.color = new Color(255f / 255f, 242f / 255f, 133f / 255f);
					break;
				
				case 3:
					bgSprite.color = new Color(242f / 255f, 202f / 255f, 117f / 255f);
					break;
				
				default:
					Debug.LogError(
						string.Format("Unhandled gradeChnage:{0}!",
							gradeChange));
					break;
				
			}
		}
		
		/// <summary>
		/// Both gradients keep a white top and change only the bottom color.
		/// </summary>
		private void SetupItemNameWhiteColor()
		{
			itemNameLabel.gradientTop = new Color(1f, 1f, 1f);
			itemNameLabel.gradientBottom = new Color(204f / 255f, 197f / 255f, 168f / 255f);
		}
		
		private void SetupItemNameYellowColor()
		{
			itemNameLabel.gradientTop = new Color(1f, 1f, 1f);
			itemNameLabel.gradientBottom = new Color(1f, 227f / 255f, 66f / 255f);
		}
	}
}
