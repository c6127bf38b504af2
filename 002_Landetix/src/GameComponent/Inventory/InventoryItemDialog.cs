/*
 * Drives the inventory dialog. On open it builds one product banner per displayable inventory
 * category the player owns items in, plus a single gacha ticket category banner. It lays them out
 * in a grid and plays staggered open animations. RebuildProduct reads the display master, keeps
 * entries with IsDisplay above 0 and a non-empty inventory, orders them by DisplayOrder and reuses
 * a growing banner pool. Banner taps go to onTapBannerCallback and closing goes to
 * callbackOnClose. Every banner created, product or category, joins inventoryBannersForTransition
 * so OpenTransition can start and await them together.
 */
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common.UI;
using Landetix.Library;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using Landetix.Model.Inventory;
using Landetix.Model.Shop;
using TeldaRel.Transaction;
using TeldaRel.Localize;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Landetix.GameComponent.Inventory
{
public class InventoryItemDialog : UICloseDialog
{
	// 初期化
	protected override void OnInitialize()
	{
	}
	// オープン
	protected override void OnDialogOpen()
	{
		base.OnDialogOpen();
		
        // Banners must exist before the scroll view is reset and before the transition list is
        // walked below.
        Rebuild();
		
		displayRackContainer.GetComponentInChildren<UIScrollView>().ResetPosition();
		displayRackContainer.GetComponentInChildren<UIScrollView>().UpdateScrollbars(true);
		
		// Prepares every banner for its open animation before any delay starts.
		foreach(InventoryBannerBase banner in inventoryBannersForTransition)
		{
			banner.SetupUIVisibilityBeforeOpen();
		}
		// Started by name, so the OpenTransition method must keep this exact name.
		StartCoroutine("OpenTransition");
	}
	// クローズ
	protected override void OnDialogClose()
	{
		base.OnDialogClose();
		
		// Runs after the base close logic; the callback may be left null.
		if(callbackOnClose != null)
		{
			callbackOnClose();
		}
	}
	
	public void Rebuild()
	{
        RebuildProduct();

        // ガチャ券,ボックスガチャ券の処理
        RebuildGachaTicketCategory();

		// Shows the back button only when showCloseButton is set, toggling it only when its state
		// differs.
		SetActiveIfDifferent(BackButton.gameObject, showCloseButton);
		// Asks the grid to reposition, since banners may have been added or hidden.
		displayRackContainer.repositionNow = true;
	}

    private void RebuildProduct()
    {
        // タイプ毎のリスト完成
		InventoryListDisplayMaster listDao = TeldaRel.Transaction.Dao.GetInstance<InventoryListDisplayMaster>();
		List<InventoryListDisplayMasterEntry> entries = listDao.Entries<InventoryListDisplayMasterEntry>();
		for (int i = 0; i < entries.Count; ++i)
		{
            // Only entries with IsDisplay greater than 0 and at least one owned item are listed.
            if (entries[i].IsDisplay > 0)
            {
                // MasterName and ElementID select the inventory type; the banner loop below
                // repeats this same conversion.
                InventoryItemType entryType = InventoryItemType.Convert(entries[i].MasterName, (uint)entries[i].ElementID);
                if (InventoryModel.GetInventory(entryType).Items.Any())
                {
                    inventoryListDisplay.Add(entries[i]);
                }
            }
		}

        // カテゴリ順で並び替え
        inventoryListDisplay.Sort((InventoryListDisplayMasterEntry a, InventoryListDisplayMasterEntry b) =>
        {
            // Ascending DisplayOrder; List.Sort gives ties no guaranteed order.
            return a.DisplayOrder.CompareTo(b.DisplayOrder);
        });

        // Grows the banner pool by the shortfall only; new banners also join the transition list
        // so they animate on open.
        if (inventoryBanners.Count < inventoryListDisplay.Count)
		{
			int count = inventoryListDisplay.Count - inventoryBanners.Count;
			for(int index = 0; index < count; ++index)
			{
				GameObject bannerObj = NGUITools.AddChild(displayRackContainer.gameObject, bannerPrefab.gameObject);
				bannerObj.name = string.Format("{0:000}_{1}", index, bannerObj.name);
				InventoryProductBanner controller = bannerObj.GetComponent<InventoryProductBanner>();
				controller.ScrollViewForDragging = bannerScrollView;
				
				inventoryBanners.Add(controller);
				inventoryBannersForTransition.Add(controller);
			}
		}

		for(int i = 0; i < inventoryListDisplay.Count; ++i)
		{
			InventoryProductBanner banner = inventoryBanners[i];
			InventoryListDisplayMasterEntry entry = inventoryListDisplay[i];
            InventoryItemType type = InventoryItemType.Convert(entry.MasterName, (uint)entry.ElementID);
            IInventory target = InventoryModel.GetInventory(type);
            // Shows the first item of each inventory. Empty inventories are not listed.
            IInventoryItem data = target.Items[0];

            // IsCanBuy above 0 shows the purchase button; ProductType is cast straight to
            // ShopProductType.
            banner.CanBuy = (entry.IsCanBuy > 0) ? true : false;
            banner.Type = (ShopProductType)entry.ProductType;
            // Routes taps through this dialog's OnTapBannerCallback, which forwards them to
            // onTapBannerCallback.
            banner.OnTapBannerCallback = OnTapBannerCallback;
            banner.Item = data;
            banner.Rebuild();
        }
		
		for(int i = 0; i < inventoryBanners.Count; ++i)
		{
			InventoryProductBanner bannerController = inventoryBanners[i];
			// Hides pooled banners beyond the current entry count; with 6 pooled and 4 entries,
			// banners 4 and 5 are hidden.
			bannerController.gameObject.SetActive(i < inventoryListDisplay.Count);
		}

        // Empties the working list so the next Rebuild starts from nothing; without this, entries
        // would be listed twice.
        inventoryListDisplay.Clear();
    }

    private void RebuildGachaTicketCategory()
    {
        // ガチャ券生成
        if (gachaTicketCategoryBanner == null)
        {
            GameObject ticketCategory = NGUITools.AddChild(displayRackContainer.gameObject, categoryBannerPrefab.gameObject);
            // The custom format 900 applied to 0 yields 900, giving this banner the name prefix
            // 900_.
            ticketCategory.name = string.Format("{0:900}_{1}", 0, ticketCategory.name);
            InventoryCategoryBanner bannerController = ticketCategory.GetComponent<InventoryCategoryBanner>();
            bannerController.ScrollViewForDragging = bannerScrollView;
            gachaTicketCategoryBanner = bannerController;

            inventoryBannersForTransition.Add(bannerController);
        }
        // Runs on every Rebuild, so the category banner is created once and refreshed each time.
        if (gachaTicketCategoryBanner != null)
        {
            gachaTicketCategoryBanner.ThumbnailPath = Landetix.Library.Resource.Path.ItemCategory.GachaTicket();
            gachaTicketCategoryBanner.CategoryName = "ガチャ券";
            gachaTicketCategoryBanner.OnTapBannerCallback = OnTapBannerCallback;
            gachaTicketCategoryBanner.Rebuild();
        }
    }

	public void Redraw()
	{
		// Recomputes the scroll bounds and invalidates the whole panel after the layout changes.
		bannerScrollView.InvalidateBounds();
		rootPanel.Invalidate(true);
	}

	
	/// <summary>
	/// Gives banner i an open delay of i times productTypeBannerInDuration, which is 0, 0.05 and
	/// 0.10 seconds for the first three with the default. It then waits frame by frame until no
	/// banner reports IsInTransition and refreshes scroll bounds and scrollbars.
	/// </summary>
	private IEnumerator OpenTransition()
	{
        int i = 0;
		while (i < inventoryBannersForTransition.Count)
		{
			var banner = inventoryBannersForTransition[i];
			banner.OpenDelay = productTypeBannerInDuration * i;
			banner.Open();

            i++;
		}

		// Exits only once every banner's IsInTransition is false.
		while(true)
		{
            bool bPlaying = false;
			foreach(InventoryBannerBase banner in inventoryBannersForTransition)
			{
				bPlaying |= banner.IsInTransition;
			}
			
			if(bPlaying == false)
			{
				break;
			}
			else
			{
				yield return null;
			}
		}
		
		bannerScrollView.InvalidateBounds();
		bannerScrollView.UpdateScrollbars();

		Redraw();
	}
	
	public void OnTapBannerCallback(InventoryBannerBase banner)
	{
		if(onTapBannerCallback != null)
		{
			onTapBannerCallback(banner);
		}
	}

	public override void Back()
	{
		// Goes through OnDialogClose directly, so callbackOnClose runs on back.
		OnDialogClose();
	}

	public void SetCloseButtonOnClickCallBack(EventDelegate.Callback callback)
	{
		// Adds the callback to the back button's onClick list on each call, so calling twice
		// registers it twice.
		BackButton.gameObject.GetComponent<UIButton>().onClick.Add(new EventDelegate(callback));
	}

    /// <summary>
    /// 任意のゲームオブジェクトがアクティブかどうかを調べて、渡されたbool値と異なる場合は
    /// アクティブを入力されたbool値のに変更する
    /// </summary>
    public static void SetActiveIfDifferent(GameObject obj, bool bNewState)
    {
        if (obj != null)
        {
            if (obj.activeSelf != bNewState)
            {
                obj.SetActive(bNewState);
            }
        }
    }

	[SerializeField]
	private bool showCloseButton = false;
	public bool ShowCloseButton
	{
		get { return showCloseButton; }
		set { showCloseButton = value; }
	}
	/// <summary>
	/// Invoked after the dialog's base close logic; may be null.
	/// </summary>
	public Action callbackOnClose;
	/// <summary>
	/// Receives every banner tap routed through OnTapBannerCallback; may be null.
	/// </summary>
	public Action<InventoryBannerBase> onTapBannerCallback;
	
	
	[SerializeField]
	private UIPanel rootPanel = null;
	[SerializeField]
	private UIGrid displayRackContainer = null;										// 商品群を並べるグリッドコンテナ
	[SerializeField]
	private InventoryProductBanner bannerPrefab = null;								// 商品用バナープレハブ
	[SerializeField]
	private InventoryCategoryBanner categoryBannerPrefab = null;					// ガチャ券、ボックスガチャ券用用バナープレハブ
    [SerializeField]
    private float productTypeBannerInDuration = 0.05f;
	[SerializeField]
	private UIScrollView bannerScrollView = null;									// バナーをスクロール表示するScrollView

    /// <summary>
    /// Created on the first RebuildGachaTicketCategory call and reused afterwards.
    /// </summary>
    private InventoryCategoryBanner gachaTicketCategoryBanner = null;
    private List<InventoryProductBanner> inventoryBanners = new List<InventoryProductBanner>();				// 生成した商品バナーのリスト
	private List<InventoryBannerBase> inventoryBannersForTransition = new List<InventoryBannerBase>();			// 生成した表示リストのバナー作成コンポーネントのリスト
    /** リストになる登録されているインベントリのリスト */
    private List<InventoryListDisplayMasterEntry> inventoryListDisplay = new List<InventoryListDisplayMasterEntry>();
}
}// namespace
