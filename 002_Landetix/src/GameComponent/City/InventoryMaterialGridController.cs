/*
 * Fills the material slots of one grid row. Initialize sets the title and splits the given items
 * into four rarity bands. It sorts each band by ElementID and hands each band to its own
 * serialized slot list. Slots beyond the number of items in a band are hidden, and items beyond
 * the number of slots in a band are not shown.
 */
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Inventory;
using TeldaRel.Localize;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.City
{
	public class InventoryMaterialGridController : GameBehaviour
	{
		/// <summary>
		/// Display band an item falls into; GetRarityType maps raw rarity values onto it.
		/// </summary>
		private enum RarityType
		{
			Copper,
			Silver,
			Gold,
			Rainbow
		}

		[SerializeField]
		private UILabel titleLabel = null;
		
		[SerializeField]
		private List<InventoryEvolutionMaterial> rainbowMaterials = null;
		[SerializeField]
		private List<InventoryEvolutionMaterial> goldMaterials = null;
		[SerializeField]
		private List<InventoryEvolutionMaterial> silverMaterials = null;
		[SerializeField]
		private List<InventoryEvolutionMaterial> copperMaterials = null;

		public void Initialize(string title, List<IItem> items)
		{
			titleLabel.text = title;
			SetItems(rainbowMaterials, GetItemsByRarityType(items, RarityType.Rainbow));
			SetItems(goldMaterials, GetItemsByRarityType(items, RarityType.Gold));
			SetItems(silverMaterials, GetItemsByRarityType(items, RarityType.Silver));
			SetItems(copperMaterials, GetItemsByRarityType(items, RarityType.Copper));
		}
		
		/// <summary>
		/// Maps raw rarity to a band: 0, 1 and 2 give Copper, 3 gives Silver, 4 gives Gold, and any
		/// value of 5 or more gives Rainbow.
		/// </summary>
		private RarityType GetRarityType(IItem item)
		{
			uint rarity = item.Rarity;

			switch (rarity)
			{
			case 0u:
			case 1u:
				return RarityType.Copper;
			case 2u:
				return RarityType.Copper;
			case 3u:
				return RarityType.Silver;
			case 4u:
				return RarityType.Gold;
			default:
				return RarityType.Rainbow;
			}
		}
		
		/// <summary>
		/// Returns a new list holding only the items in the given band, ordered by ascending
		/// ElementID, and leaves the input list in its order. Equal ElementIDs compare as 0, and
		/// List.Sort is not stable, so their relative order is not fixed.
		/// </summary>
		private List<IItem> GetItemsByRarityType(List<IItem> items, RarityType type)
		{
			List<IItem> itemsByRarityType = items.FindAll((IItem item) => GetRarityType(item) == type);
			itemsByRarityType.Sort((IItem itemA, IItem itemB) =>
				{
					if (itemA.ElementID == itemB.ElementID)
					{
						return 0;
					}
			
					if (itemA.ElementID > itemB.ElementID)
					{
						return 1;
					}
					else
					{
						return -1;
					}
				});
			
			return itemsByRarityType;
		}

		/// <summary>
		/// Walks the slots, not the items. With 3 slots and 5 items, slots 0 to 2 show items 0 to 2
		/// and items 3 and 4 are dropped. With 3 slots and 1 item, slots 1 and 2 are hidden.
		/// </summary>
		private void SetItems(List<InventoryEvolutionMaterial> materials, List<IItem> items)
		{
			for (int i = 0; i < materials.Count; ++i)
			{
				if (i < items.Count)
				{
					materials[i].UpdateItem(items[i].ItemType, items[i].ElementID);
				}
				else
				{
					materials[i].SetVisible(false);
				}
			}
		}
	}
}
