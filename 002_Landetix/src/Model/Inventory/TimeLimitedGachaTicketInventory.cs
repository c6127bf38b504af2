/*
 * Keeps the player's time-limited gacha tickets as a list of inventory items built from the
 * UserGachaTicketInventoryData object that HeapManager holds under its type name. The list is
 * rebuilt from that data whenever the data reports a change and Items is read. Lookups by
 * ElementID, or by group and rarity, create a zero-count entry in both the data and the list when
 * none exists. Removal drops an entry from the list and the stored data together.
 */
using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;
using System.Collections.Generic;

namespace Landetix.Model.Inventory
{
	public class TimeLimitedGachaTicketInventory : IInventory
	{
		private UserGachaTicketInventoryData userData = null;

		List<IInventoryItem> items  = new List<IInventoryItem>();

		public TimeLimitedGachaTicketInventory()
		{
			var key = typeof(UserGachaTicketInventoryData).ToString();
			userData = HeapManager.Get(key) as UserGachaTicketInventoryData;
			UpdateList();
		}

		/// <summary>
		/// Empty entries are dropped before rebuilding, so items only holds tickets with a positive
		/// count.
		/// </summary>
		private void UpdateList()
		{
			userData.RemoveEmptyCountEntry();
			items.Clear();
			userData.ForEachEntry<UserGachaTicketInventoryDataEntry>((e) => { this.items.Add (new InventoryItemTimeLimitedGachaTicket( e )); });
		}

		/// <summary>
		/// Rebuilds lazily when the underlying data reports a change; ItemEntryCount reads the
		/// cache and can be stale until this is read.
		/// </summary>
		public List<IInventoryItem> Items
		{
			get
			{
				if (userData.IsChanged)
				{
					UpdateList();
				}
				return items;
			}
		}

		public InventoryItemTimeLimitedGachaTicket GetByElementID(uint elementID)
		{
			// Searches the cached list directly, without the IsChanged refresh that Items
			// performs.
			var dhi = items.Find((item) => { return item.ItemData.ElementID == elementID; });
			if (null == dhi)
			{
				// A ticket not held yet gets a new zero-count entry that is stored in the data and
				// cached, so callers get an item back instead of null.
				UserGachaTicketInventoryDataEntry dataEntry =  new UserGachaTicketInventoryDataEntry(elementID, 0);
				userData.InsertEntry(dataEntry);
				dhi = new InventoryItemTimeLimitedGachaTicket(dataEntry);
				items.Add (dhi);
			}
			return dhi as InventoryItemTimeLimitedGachaTicket;
		}

		public uint ItemEntryCount
		{
			get{ return (uint)items.Count; }
		}
		
		public uint ItemCount
		{
			get
			{
				uint total = 0;
				foreach (var item in Items)
				{
					total += item.Count;
				}
				return total;
			}
		}

		public List<IInventoryItem> AddEntry(uint elementID, uint count)
		{
			var dhi = Items.Find( (n) => { return n.ItemData.ElementID == elementID; } );
			if (null == dhi)
			{
				UserGachaTicketInventoryDataEntry dataEntry =  new UserGachaTicketInventoryDataEntry(elementID, 0);
				userData.InsertEntry(dataEntry);
				dhi = new InventoryItemTimeLimitedGachaTicket(dataEntry);
				items.Add (dhi);
			}
			// Increase goes through SetCount, so the update event fires; with count 0 on a new
			// ticket, SetCount(0) asks the inventory of the ticket type to remove the fresh entry.
			dhi.Increase(count);
			return new List<IInventoryItem> { dhi };
		}

		/// <summary>
		/// DBからデータを削除します。
		/// </summary>
		/// <returns>The entry.</returns>
		/// <param name="instanceID">Instance I.</param>
		public IInventoryItem RemoveEntry(uint instanceID)
		{
			var dhi = Items.Find( (n) => { return n.InstanceID == instanceID; } );
			if (null != dhi)
			{
				Items.Remove(dhi);
				userData.RemoveByInstanceID(instanceID);
			}
			return dhi;
		}

		public InventoryItemTimeLimitedGachaTicket GetByGroupIDAndRarity( uint groupID, uint rarity )
		{
			GachaTicketMaster master = InventoryModel.GetDao<GachaTicketMaster>( );
			if( null != master )
			{
				// Takes the first master entry that matches both group and rarity. No master or no
				// match gives null; otherwise the result may be a newly created zero-count ticket.
				GachaTicketMasterEntry entry = master.GetFirstMatchedEntry<GachaTicketMasterEntry>( ( e ) => { return e.GroupID == groupID && e.Rarity == rarity; } );
				if( null != entry )
				{
					return GetByElementID( entry.ID );
				}
			}
			return null;
		}

	}
}
