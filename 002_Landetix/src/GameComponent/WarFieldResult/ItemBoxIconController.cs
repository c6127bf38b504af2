/*
 * Shows a loot box icon whose sprite depends on the loot grade, and fades it in by playing the
 * Fadein clip on this object's Animation component.
 */
using UnityEngine;
using Landetix.Dao.MasterData;

namespace Landetix.GameComponent.WarFieldResult
{
	public class ItemBoxIconController : GameBehaviour {

		[SerializeField]
		private UISprite spriteItemBox;

		/// <summary>
		/// Grades other than the four compared here leave the current sprite name unchanged.
		/// </summary>
		public void SetGrade(LootMasterEntry.LootGrade grade)
		{
			if (grade == LootMasterEntry.LootGrade.Wood)
			{
				spriteItemBox.spriteName = "item_box_wood";
			}
			else if (grade == LootMasterEntry.LootGrade.Iron)
			{
				spriteItemBox.spriteName = "item_box_black";
			}
			else if (grade == LootMasterEntry.LootGrade.Silver)
			{
				spriteItemBox.spriteName = "item_box_red";
			}
			else if (grade == LootMasterEntry.LootGrade.Gold)
			{
				spriteItemBox.spriteName = "item_box_gold";
			}
		}
		
		public void Show()
		{
			Animation anim = GetComponent<Animation>();
			anim.Play("Fadein");
		}
	}  
}
