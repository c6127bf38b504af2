/*
 * Holds one gacha ticket group for display: its ID, name, closing Unix time, a preformatted local
 * closing-time string, and the time-limited tickets added to it. The closing string is built once
 * in the constructor. Tickets are appended with AddInfo and come back sorted by rarity when
 * GachaTicketInfo is read.
 */
using Landetix.Dao.MasterData;
using Landetix.Model.Inventory;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Inventory
{
public class InventoryGachaTicketDisplayForm 
{
	private uint groupID;
	private string groupName;
	private long closedAt;
	private string stringClosedAt;
	private List<InventoryItemTimeLimitedGachaTicket> gachaTicketInfo;
	
	public InventoryGachaTicketDisplayForm(GachaTicketMasterEntry entry)
	{
		groupID = entry.GroupID;
		groupName = entry.GroupName;
		closedAt = entry.ClosedAt;
		
		// Builds year/month/day(weekday) hh:mm with unpadded date parts and two-digit hour and
		// minute, so hour 9 and minute 7 become 09:07, then inserts it into the localized period
		// text.
		DateTime closedDateTime = DateUtil.UnixTimeToLocalDateTime(entry.ClosedAt);
		stringClosedAt = TeldaRel.Localize.Text.Get("gacha.portal_banner_period", new object[] {
			closedDateTime.Year + "/" + closedDateTime.Month + "/" + 
			closedDateTime.Day + "(" + DateUtil.GetDayOfWeekInJapanese(closedDateTime.DayOfWeek) + ") " + 
			closedDateTime.Hour.ToString("D2") + ":" + closedDateTime.Minute.ToString("D2")});
		
		gachaTicketInfo = new List<InventoryItemTimeLimitedGachaTicket>();
	}
	public uint GroupID
	{
		get { return groupID; }
	}
	public string GroupName
	{
		get { return groupName; }
	}
	public long ClosedAt
	{
		get { return closedAt; }
	}
	public string StringClosedAt
	{
		get { return stringClosedAt;}
	}
	public List<InventoryItemTimeLimitedGachaTicket> GachaTicketInfo
	{
		get
		{
			// Sorts the stored list in place by ascending rarity on every read and returns that
			// same instance, so callers share it and can change it.
			gachaTicketInfo.Sort((InventoryItemTimeLimitedGachaTicket a, InventoryItemTimeLimitedGachaTicket b) =>
			{
				return a.ItemData.Rarity.CompareTo(b.ItemData.Rarity);
			});
			
			return gachaTicketInfo;
		}
	}
	public void AddInfo(InventoryItemTimeLimitedGachaTicket info)
	{
		gachaTicketInfo.Add(info);
	}
}

}//namespace
