/*
 * Product banner for one inventory category. The dialog sets Item, Type, CanBuy and
 * OnTapBannerCallback, then calls Rebuild to show the item's icon, name and owned count and to
 * show or hide the purchase button. Item must be set before Rebuild when the thumbnail, name or
 * number widget is assigned, because each of those reads it. A tap passes this banner to
 * OnTapBannerCallback when one is set.
 */
using Landetix.Library;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Inventory;
using TeldaRel.Localize;
using Landetix.Model.Shop;
using System;
using UnityEngine;

namespace Landetix.GameComponent.Inventory
{
[RequireComponent(typeof(UIWidget))]
public class InventoryProductBanner : InventoryBannerBase 
{
	private IInventoryItem item;
	private bool canBuy;

	public Action<InventoryProductBanner> OnTapBannerCallback;
	
	[SerializeField]
	private UIThumbnail thumbnail = null;
	[SerializeField]
	private UILabel itemNameLabel = null;
    [SerializeField]
    private UINumber posessionNumber = null;
    [SerializeField]
    private UIButton purchaseButton = null;

	/// <summary>
	/// Default product type until the dialog assigns Type from the display master.
	/// </summary>
	private ShopProductType type = ShopProductType.SoldierCapacity;

	public IInventoryItem Item
	{
		get { return item; }
		set { item = value; }
	}
	public ShopProductType Type
	{
		get { return type; }
		set { type = value; }
	}
    public bool CanBuy
    {
        get { return canBuy; }
        set { canBuy = value; }
    }


    /**
     * オープン
     */
    public override void Open()
	{
		base.Open();
	}
	
	/**
     * 再描画
     */
    public override void Rebuild()
	{
		if(thumbnail != null)
		{
			thumbnail.ThumbnailPath = item.ItemData.IconImagePath;
		}
		
		if(itemNameLabel != null)
		{
			itemNameLabel.text = item.ItemData.ItemName;
		}

        if (posessionNumber != null)
        {
            // Owned count cast to int for the number widget.
            posessionNumber.Number = (int)item.Count;
        }

        if (purchaseButton != null)
        {
            NGUITools.SetActive(purchaseButton.gameObject, canBuy);
        }
    }
	
	// タップした
	public override void OnTap()
	{
		if(OnTapBannerCallback != null)
		{
			OnTapBannerCallback(this);
		}
	}
}
}// namespace
