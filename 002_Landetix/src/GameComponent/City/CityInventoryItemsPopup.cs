/*
 * Builds the city inventory popup. On Start it sets the background texture, then fills a grid with
 * one row per entry of a fixed list. Buyable entries use the gold row prefab and the others use
 * the silver one, and each row shows the first item of that type's inventory. Opening is delayed
 * one frame behind a touch guard. Both Switch methods hide the popup, drop it from the back-key
 * history if it is on top, open another footer screen and deactivate the popup.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Landetix.GameComponent;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.Inventory;
using UnityEngine;

namespace Landetix.GameComponent.City
{
	public class CityInventoryItemsPopup : CityDialogBase
	{
		/// <summary>
		/// Pairs an inventory type with whether its row offers buying; isBuyable only decides which
		/// prefab is used.
		/// </summary>
		private class DisplayItem
		{
			public InventoryItemType type;
			public bool isBuyable;
			
			public DisplayItem(InventoryItemType type, bool isBuyable)
			{
				this.type = type;
				this.isBuyable = isBuyable;
			}
		}
		/// <summary>
		/// Rows appear in the grid in this list order, and Rebuild prefixes each row's name with
		/// its index so the names sort the same way.
		/// </summary>
		private readonly List<CityInventoryItemsPopup.DisplayItem> displayInventoryItems =
			new List<CityInventoryItemsPopup.DisplayItem>()
			{
				new DisplayItem(InventoryItemType.BattlePowerRecoverItem1, false),
				new DisplayItem(InventoryItemType.BattlePowerRecoverItem3, true),
				new DisplayItem(InventoryItemType.WarFieldTicket, true),
			};
		
		[SerializeField]
		private UITexture bgTexture;
		
		[SerializeField]
		private UIGrid itemGrid;

		[SerializeField]
		private CityInventoryItem prefabInventoryItemSilver;
		
		[SerializeField]
		private CityInventoryItem prefabInventoryItemGold;

	    /// <summary>
	    /// The open coroutine runs on the given behaviour when one is passed, otherwise on this
	    /// popup, so its lifetime follows that host.
	    /// </summary>
	    public override void LateOpen(MonoBehaviour mono = null)
	    {
	        if (mono == null)
	        {
	            StartCoroutine(this.OpenCoroutine());
	        }
	        else
	        {
	            mono.StartCoroutine(this.OpenCoroutine());
	        }
	    }

	    private IEnumerator OpenCoroutine()
	    {
	        // Touches stay blocked through the one-frame wait and are released only after Open, so
	        // no input reaches the popup before it is open.
	        Landetix.GameComponent.Common.TouchGuardManager.Guard(LateOpenTouchGuardKey);
	        yield return null;
	        this.Open();
	        Landetix.GameComponent.Common.TouchGuardManager.Unguard(LateOpenTouchGuardKey);
	    }

		private void Start()
		{
			this.LoadAssets();
			this.Rebuild();
		}
		
		private void Rebuild()
		{
			this.ClearGrid(this.itemGrid);
			
			int count = this.displayInventoryItems.Count;
			for (int i = 0; i < count; ++i)
			{
				UnityEngine.GameObject go = AddInventoryItemPanel(this.itemGrid, displayInventoryItems[i]);
				// The index is written with three digits, so the row at index 1 gets the prefix
				// 001_ and names keep list order.
				go.name = string.Format("{0:000}_{1}", i, go.name);
			}
			
            this.itemGrid.Reposition();
		}

		private void ClearGrid(UIGrid grid)
		{
			var panels = grid.GetChildList();
			foreach (UnityEngine.Transform t in panels)
			{
				// DestroyImmediate removes the old rows at once, so the Reposition in the same
				// call lays out only the new ones.
				UnityEngine.Object.DestroyImmediate(t.gameObject);
			}
		}

		private UnityEngine.GameObject AddInventoryItemPanel(UIGrid grid, DisplayItem displayItem)
		{
			IInventory inventory = InventoryModel.GetInventory(displayItem.type);

			CityInventoryItem prefab = displayItem.isBuyable ?
				this.prefabInventoryItemGold : this.prefabInventoryItemSilver;
			
			UnityEngine.GameObject instance = NGUITools.AddChild(grid.gameObject, prefab.gameObject);
			instance.ToForefront(false);

			// Only the first item of the inventory is shown, so every listed type needs an
			// inventory holding at least one item.
			IInventoryItem item = inventory.Items[0];
			instance.GetComponent<CityInventoryItem>().Initialize(item);

			return instance;
		}

		private void LoadAssets()
		{
			var bgTexturePath = Path.Common.PopupBGPath(Path.Common.EPopupBG.InventoryItemList);
			this.bgTexture.mainTexture = GameComponent.Common.CachedResourceManager.Instance.ResourceCache.
				GetResource<UnityEngine.Texture>(bgTexturePath);
		}

		public void SwitchtoEvolutionMaterialsPopup()
		{
			string touchGuardKey = "CityInventoryItemsPopup.SwitchtoEvolutionMaterialsPopup";
			
			Landetix.GameComponent.Common.TouchGuardManager.Guard(touchGuardKey);
			Hide(() =>
				{
					// The history is popped only when this popup is its top element, so another
					// screen's entry is never removed.
					if (TeldaRel.Scene.HistoryManager.BackableElemStack.Count > 0 &&
						TeldaRel.Scene.HistoryManager.PeekBackableElem() == this)
					{
						TeldaRel.Scene.HistoryManager.PopBackableElem();
					}
					
					Landetix.GameComponent.Hud.HudManager.Footer.OnClickEvolutionMaterialsButton();
					base.gameObject.SetActive(false);
					Landetix.GameComponent.Common.TouchGuardManager.Unguard(touchGuardKey);
				});
		}

		public void SwitchToShopWindow()
		{
			string touchGuardKey = "CityInventoryItemsPopup.SwitchToShopWindow";

			Landetix.GameComponent.Common.TouchGuardManager.Guard(touchGuardKey);
			Hide(() =>
				{
					if (TeldaRel.Scene.HistoryManager.BackableElemStack.Count > 0 &&
					    TeldaRel.Scene.HistoryManager.PeekBackableElem() == this)
					{
						TeldaRel.Scene.HistoryManager.PopBackableElem();
					}

					Landetix.GameComponent.Hud.HudManager.Footer.OpenShopWindow(true);
					base.gameObject.SetActive(false);
					Landetix.GameComponent.Common.TouchGuardManager.Unguard(touchGuardKey);
				});
		}
	}
}
