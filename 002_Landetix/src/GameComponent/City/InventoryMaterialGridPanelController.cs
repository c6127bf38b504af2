/*
 * Builds the rows of a scrollable material inventory view: one row of all evolution materials,
 * then one row per clan that has limit-break materials. Each row is an
 * InventoryMaterialGridContent holding a title and its own copy of the items. When the grid
 * attaches a row object, the content forwards both to that object's
 * InventoryMaterialGridController. Initialize fills the rows and hands them to the grid, while
 * UpdateContent only resets the pager.
 */
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common.UI;
using Landetix.Model;
using Landetix.Model.Inventory;
using TeldaRel.Localize;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Landetix.GameComponent.City
{
	public class InventoryMaterialGridPanelController : GameBehaviour
	{		
		[SerializeField]
		private UIScrollableGrid scrollableGrid = null;
		
		[SerializeField]
		private UIScrollableGridPager scrollableGridPager = null;

		/// <summary>
		/// Rows handed to scrollableGrid; cleared and refilled on every Initialize call, so
		/// repeated calls do not duplicate rows.
		/// </summary>
		private List<IScrollableGridContent> contents = new List<IScrollableGridContent>();

		/// <summary>
		/// Clan IDs whose limit-break row title uses the no_clan text key instead of the regular
		/// one.
		/// </summary>
		private static readonly List<uint> ExceptiveNameClans = new List<uint>() { 1u };
		
		public void Initialize()
		{
            contents.Clear();
			
			// 進化素材
			IItemDataManager evolutionMaterialManager = InventoryDataModel.GetItemDataManager(InventoryItemType.EvolutionMaterial);
			IItemDataIterator evolutionMaterialIterator = evolutionMaterialManager.GetItemDataIterator();
				
			// Reused as a scratch buffer for every row, which works because each row content
			// copies the list in its constructor.
			List<IItem> evolutionMaterialItems = new List<IItem>();
			while (evolutionMaterialIterator.MoveNext())
			{
                evolutionMaterialItems.Add(evolutionMaterialIterator.Current);
            }
			
			contents.Add(new InventoryMaterialGridContent(TeldaRel.Localize.Text.Get("inventory_item.evolution_material_title", new object[] {}), evolutionMaterialItems));
			
			ClanMaster clanMaster = DaoFacade.GetDao<ClanMaster>();
			IItemDataManager limitBreakMaterialManager = InventoryDataModel.GetItemDataManager(InventoryItemType.LimitBreakMaterial);
			LimitBreakMaterialMaster limitBreakMaterialMaster = DaoFacade.GetDao<LimitBreakMaterialMaster>();
			
			List<ClanMasterEntry> clanEntries = clanMaster.Entries<ClanMasterEntry>();
			// Orders clans by Name in descending order, because clanB is compared against clanA.
			clanEntries.Sort((ClanMasterEntry clanA, ClanMasterEntry clanB) =>
				{
					return clanB.Name.CompareTo(clanA.Name);
				});
			
			foreach (ClanMasterEntry clan in clanEntries)
			{
				evolutionMaterialItems.Clear();
				
				List<LimitBreakMaterialMasterEntry> limitBreakMaterialEntries = limitBreakMaterialMaster.FindByClanID(clan.ID);
				// A clan with no limit-break master entries produces no row.
				if (limitBreakMaterialEntries.Count > 0)
				{
					foreach (LimitBreakMaterialMasterEntry entry in limitBreakMaterialEntries)
					{
						evolutionMaterialItems.Add(limitBreakMaterialManager.GetItemDataInstance(entry.ID));
                    }
					
					if (ExceptiveNameClans.Contains(clan.ID))
					{
						contents.Add(new InventoryMaterialGridContent(TeldaRel.Localize.Text.Get("inventory_item.limit_break_material_title_no_clan", new object[] {clan.Name}), evolutionMaterialItems));
					}
					else
					{
						contents.Add(new InventoryMaterialGridContent(TeldaRel.Localize.Text.Get("inventory_item.limit_break_material_title", new object[] {clan.Name}), evolutionMaterialItems));
					}
				}
			}

			scrollableGrid.Contents = contents;
		}
		
		public void Release()
		{
		}
		
		public void UpdateContent()
		{
			scrollableGridPager.Reset();
		}

		/// <summary>
		/// One grid row: keeps a title and items and applies them to the row object's controller
		/// when the grid initializes it.
		/// </summary>
		private class InventoryMaterialGridContent : IScrollableGridContent
		{
			private readonly string title;
			private readonly List<IItem> itemList;
			
			public InventoryMaterialGridContent(string title, List<IItem> items)
			{
				this.title = title;
				// Copies the items so that later Clear calls on the caller's shared buffer leave
				// this row's list intact.
				this.itemList = new List<IItem>(items);
			}
			
			public void Initialize(GameObject gameObject)
			{
				// The row object must carry an InventoryMaterialGridController; GetComponent
				// returns null otherwise and the next call throws.
				InventoryMaterialGridController controller = gameObject.GetComponent<InventoryMaterialGridController>();
				controller.Initialize(title, this.itemList);
			}
			public void BeforeDetach(GameObject gameObject)
			{
			}
			/// <summary>
			/// Always false with a null OriginalContent, so this row never supplies its own
			/// GameObject.
			/// </summary>
			public bool HasOriginalContent
			{
				get { return false; }
			}
			public GameObject OriginalContent
			{
				get { return null; }
			}
		}
	}
}
