/*
 * Shows one gacha ticket group as a rack with a name, a closing-time label, a grid of ticket rows
 * and an opening animation. After GachaTicketDisplay is set, Rebuild fills the labels and, when
 * the group has tickets, calls RebuildInfo. RebuildInfo grows the row pool from the infoDisplay
 * template and refreshes each row with the owned count from the inventory model. Open starts
 * OpenTransition, which plays or skips to the end of the InventoryGachaTicketRackIn clip.
 * IsInTransition stays true until the transition finishes, so a caller can poll it.
 */
using Landetix.Library;
using Landetix.Library.Resource;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using Landetix.Model.Inventory;
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using UnityEngine;

namespace Landetix.GameComponent.Inventory
{
[RequireComponent(typeof(UIWidget))]
public class InventoryGachaTicketRack : GameBehaviour 
{
	InventoryGachaTicketDisplayForm gachaTicketDisplay;
	
	/// <summary>
	/// Pool of row instances cloned from infoDisplay; it only grows, and surplus rows are
	/// deactivated rather than destroyed.
	/// </summary>
	List<InventoryGachaTicketInfo> inventoryInfoDisplay = new List<InventoryGachaTicketInfo>();
	
	[SerializeField]
	private UILabel gachaTicketNameLabel = null;
    [SerializeField]
    private UILabel gachaTicketTimeLabel = null;
	[SerializeField]
	private UIGrid infoDisplayContainer = null;
	[SerializeField]
	private InventoryGachaTicketInfo infoDisplay = null;
	[SerializeField]
	private Collider dragInputHandleCollision = null;

	private float openDelay;
	private bool openImmediately;
	private bool isInTransition;
	
	public InventoryGachaTicketDisplayForm GachaTicketDisplay
	{
		get { return gachaTicketDisplay; }
		set { gachaTicketDisplay = value; }
	}
	/// <summary>
	/// Reads or sets the scroll view that drags on dragInputHandleCollision are forwarded to. The
	/// setter adds a UIDragScrollView when the collider has none and does nothing when the collider
	/// is unset.
	/// </summary>
	public UIScrollView ScrollViewForDragging
	{
		get
		{
			UIScrollView scrollView = null;
			UIDragScrollView dragger = dragInputHandleCollision.GetComponent<UIDragScrollView>();
			if(dragger != null)
			{
				scrollView = dragger.scrollView;
			}
			return scrollView;
		}
		set
		{
			if(dragInputHandleCollision != null)
			{
				UIDragScrollView dragger = dragInputHandleCollision.GetComponent<UIDragScrollView>();
				if(dragger == null)
				{
					dragger = dragInputHandleCollision.gameObject.AddComponent<UIDragScrollView>();
				}
				
				dragger.scrollView = value;
			}
		}
	}

	public float OpenDelay
	{
		get { return openDelay; }
		// Negative delays are clamped to 0.
		set { openDelay = Mathf.Max(0, value); }
	}
	public bool OpenImmediately
	{
		get { return openImmediately; }
		set { openImmediately = value; }
	}
	public bool IsInTransition
	{
		get { return isInTransition; }
		set { isInTransition = value; }
	}
	
	public void Open()
	{
		// Open does nothing on an inactive object, because Unity does not run coroutines there.
		if(gameObject.activeSelf == false) return;
		
		// Started by name, so the OpenTransition method must keep this exact name.
		StartCoroutine("OpenTransition");
	}
	public void Rebuild()
	{
		if(gachaTicketNameLabel != null)
		{
			gachaTicketNameLabel.text = gachaTicketDisplay.GroupName;
		}
        if (gachaTicketTimeLabel != null)
        {
            gachaTicketTimeLabel.text = gachaTicketDisplay.StringClosedAt;
        }
		
        // Reading GachaTicketInfo sorts the list by rarity, so the rows follow ascending rarity.
        if (gachaTicketDisplay.GachaTicketInfo.Count > 0)
        {
            RebuildInfo(gachaTicketDisplay.GachaTicketInfo);
        }
    }

    public void RebuildInfo(List<InventoryItemTimeLimitedGachaTicket> dataList)
    {
        // Adds only the shortfall: with 2 pooled rows and 5 tickets, 3 new rows are cloned.
        if (inventoryInfoDisplay.Count < dataList.Count)
        {
            int count = dataList.Count - inventoryInfoDisplay.Count;
            for (int i = 0; i < count; i++)
            {
                GameObject row = NGUITools.AddChild(infoDisplayContainer.gameObject, infoDisplay.gameObject);
                // Prefixes the clone's name with its index within this batch of clones, padded to
                // three digits, such as 000_.
                row.name = string.Format("{0:000}_{1}", i, row.name);
                // Gives the clone the container's layer.
                NGUITools.SetLayer(row, infoDisplayContainer.gameObject.layer);

                InventoryGachaTicketInfo itemController = row.GetComponent<InventoryGachaTicketInfo>();
                inventoryInfoDisplay.Add(itemController);
            }
        }

        for (int i = 0; i < dataList.Count; ++i)
        {
            InventoryGachaTicketInfo info = inventoryInfoDisplay[i];
            InventoryItemTimeLimitedGachaTicket inventoryInfo = dataList[i];
            // Each ticket's ItemData must be a TimeLimitedGachaTicketItemData; otherwise the
            // as-cast yields null and the reads below throw.
            TimeLimitedGachaTicketItemData data = inventoryInfo.ItemData as TimeLimitedGachaTicketItemData;

            // サムネイル変更しとく
            info.ThumbnailPath = inventoryInfo.WhiteLineImagePath;

            info.Name = data.ItemShortName;
            // The shown count comes from the inventory model, not from the ticket object in
            // dataList.
            info.PossesionCount = GetPossesionNumber(data);
            info.Rebuild();
        }

        // 表示数が超過していたら隠しておく
        for (int i = 0; i < inventoryInfoDisplay.Count; ++i)
        {
            InventoryGachaTicketInfo info = inventoryInfoDisplay[i];
            // Shows exactly the first dataList.Count rows; with 5 pooled rows and 2 tickets, rows
            // 2 to 4 are hidden.
            info.gameObject.SetActive(i < dataList.Count);
        }
    }

    /// <summary>
    /// Looks up the owned count in InventoryModel. Time-limited tickets are found by group ID and
    /// rarity, and any other type reads the single box ticket entry. Returns 0 when the lookup
    /// gives null.
    /// </summary>
    public uint GetPossesionNumber(TimeLimitedGachaTicketItemData data)
    {
        uint count = 0;

        if (data.GachTicketType == GachaTicketMasterEntry.Type.TimeLimitedGachaTicket)  // 期間限定ガチャ券
        {
            InventoryItemTimeLimitedGachaTicket ticket = InventoryModel.TimeLimitedGachaTicket(data.GroupID, data.Rarity);
            if(ticket != null)
            {
                count = ticket.Count;
            }
        }
        else // ボックスガチャ券
        {
            InventoryItemBoxGachaTicket ticket = InventoryModel.BoxGachaTicket();
            if(ticket != null)
            {
                count = ticket.Count;
            }
        }

        return count;
    }
    
    /// <summary>
    /// Applies SampleBegin to the open clip, the same step OpenTransition takes before its delay.
    /// </summary>
    public void SetupUIVisibilityBeforeOpen()
    {
        GetComponent<Animation>().SampleBegin("InventoryGachaTicketRackIn");
    }

    /// <summary>
    /// With openImmediately false, samples the clip start, waits openDelay seconds, plays the clip
    /// and polls each frame until it stops. Otherwise it calls SampleEnd at once. isInTransition is
    /// true for the whole span.
    /// </summary>
    private IEnumerator OpenTransition()
    {
        isInTransition = true;
        if (!openImmediately)
        {
            GetComponent<Animation>().SampleBegin("InventoryGachaTicketRackIn");
            yield return new WaitForSeconds(openDelay);
            GetComponent<Animation>().Play("InventoryGachaTicketRackIn");
            while (GetComponent<Animation>().IsPlaying("InventoryGachaTicketRackIn"))
            {
                yield return null;
            }
        }
        else
        {
            GetComponent<Animation>().SampleEnd("InventoryGachaTicketRackIn");
        }
        isInTransition = false;
    }
}
}// namespace
