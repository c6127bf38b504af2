/*
 * Fills one loot cell's item icon from a gift, or hides the cell when there is no gift. When
 * useMockGift is set in the inspector, the gift passed in is ignored and a gift built from ID 1 is
 * shown instead.
 */
using UnityEngine;
using System.Collections;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Battle;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.NPCWarField.Model.Unit;
using Landetix.Dao;
using Landetix.Model.Item;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	public class NPCRewardDetailLootCellController : GameBehaviour
	{
		private AbstractGiftModel gift;
		[SerializeField]
		private bool useMockGift;
		
		// Use this for initialization
		private void Start ()
		{
		}
		
		// Update is called once per frame
		private void Update ()
		{
		}
		
		private ItemIcon itemIcon;

		public IEnumerator GetInitializer(AbstractGiftModel gift,ItemIcon itemIcon)
		{
			this.itemIcon = itemIcon;
			if(useMockGift)
			{
				this.gift = new GiftModelBuilder().BuildByGiftID(1);
			}
			else
			{
				this.gift = gift;
			}

			if(this.gift == null)
			{
				// The cell is deactivated and the method returns early, so no icon setup runs on a
				// null gift.
				this.gameObject.SetActive(false);
				yield break;
			}

			this.itemIcon.Initialize(this.gift.ItemModel,ItemIcon.ShowType.Opend);
			// An amount above 1 adds a second line with the count, so amount 3 shows the item name
			// and then "×3". An amount of 1 or less shows the name alone.
			if(this.gift.Amount>1)
			{
				this.itemIcon.SetName(this.gift.ItemModel.ItemName+"\n×"+this.gift.Amount);
			}
			else
			{
				this.itemIcon.SetName(this.gift.ItemModel.ItemName);
			}
			yield break;
		}
	}

}
