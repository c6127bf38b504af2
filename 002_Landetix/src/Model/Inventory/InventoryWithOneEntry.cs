/*
 * Presents one item of type T, created in the constructor, as a whole inventory: adding raises
 * that item's count and returns it, and ItemCount reports its count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.Model.Inventory
{
	public class InventoryWithOneEntry<T> :  IInventory where T : IInventoryItem, new()
	{
		private List<IInventoryItem>	 items = new List<IInventoryItem>();

		public InventoryWithOneEntry()
		{
			items.Add(new T());
		}
		
		public List<IInventoryItem> Items
		{
			get{	return items;	}
		}

		public uint	ItemEntryCount
		{
			get	{ return 1; }
		}
		
		public uint ItemCount
		{
			get	{ return items[0].Count; }
		}
		
		/// <summary>
		/// elementID is ignored; every add goes to the one item.
		/// </summary>
		public List<IInventoryItem> AddEntry(uint elementID, uint count)
		{
			IInventoryItem inInventoryItem = items[0];
			inInventoryItem.Increase(count);
			return new List<IInventoryItem>() { inInventoryItem };
		}
		
		public IInventoryItem RemoveEntry(uint instanceID)
		{
			return null;
		}
		
	}
}
