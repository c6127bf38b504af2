/*
 * Keeps a static registry that maps each InventoryItemType to one inventory object, and routes
 * lookups, counts, adds and removes through it. Most entry points fill the registry lazily through
 * CheckInitialized. Initialize empties it, so the next access builds fresh inventories as new
 * instances. Item queries flatten the inventories' Items lists and filter them by runtime type,
 * element ID or instance ID, and counting sums item counts over those lists. Resources held in a
 * single entry, such as gold or stamina, are read as element [0] of their inventory; other helpers
 * derive character capacity and fetch loaded Dao entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Landetix.Model.Inventory
{
	public partial class InventoryModel
	{
		/// <summary>
		/// The instance constructor does nothing; the members shown here are static and work on the
		/// shared registry.
		/// </summary>
		public InventoryModel()
		{
		}

		/// <summary>
		/// Equals uint.MaxValue.
		/// </summary>
		public	const uint INVALID_VALUE = 0xffffffff;

		/// <summary>
		/// This dictionary is shared by all callers. Dictionary.Add throws on a duplicate key,
		/// which is why CheckInitialized adds entries only while isInitialized is false.
		/// </summary>
		private static Dictionary<InventoryItemType, IInventory> inventories =
			new Dictionary<InventoryItemType, IInventory>();
		private static bool isInitialized = false;

		private static void CheckInitialized()
		{
			if (!isInitialized)
			{
				// Each type gets its own inventory instance. Ticket and recovery-item inventories
				// that share a class are told which type they hold through their constructor
				// argument.
				inventories.Add(InventoryItemType.TraitBook, new TraitBookInventory());
				inventories.Add(InventoryItemType.EvolutionMaterial, new EvolutionMaterialInventory());
				inventories.Add(InventoryItemType.LimitBreakMaterial, new LimitBreakMaterialInventory());
				inventories.Add(InventoryItemType.Gold, new InventoryWithOneEntry<InventoryItemGold>());
				inventories.Add(InventoryItemType.Material, new InventoryWithOneEntry<InventoryItemMaterial>());
				inventories.Add(InventoryItemType.Money, new InventoryWithOneEntry<InventoryItemMoney>());
				inventories.Add(InventoryItemType.Gem, new InventoryWithOneEntry<InventoryItemGem>());
				inventories.Add(InventoryItemType.Character, new CharacterInventory());
				inventories.Add(InventoryItemType.SoldierCapacity, new InventoryWithOneEntry<InventoryItemSoldierCapacity>());
				inventories.Add(InventoryItemType.ItemCapacity, new InventoryWithOneEntry<InventoryItemItemCapacity>());
				inventories.Add(InventoryItemType.StaminaCapacity, new InventoryWithOneEntry<InventoryItemStaminaCapacity>());
				inventories.Add(InventoryItemType.Stamina, new InventoryWithOneEntry<InventoryItemStamina>());
				inventories.Add(InventoryItemType.BattlePower, new InventoryWithOneEntry<InventoryItemBattlePower>());

				inventories.Add(InventoryItemType.BattlePowerRecoverItem1, new BattlePowerRecoverItemInventory(InventoryItemType.BattlePowerRecoverItem1));
				inventories.Add(InventoryItemType.BattlePowerRecoverItem3, new BattlePowerRecoverItemInventory(InventoryItemType.BattlePowerRecoverItem3));
				inventories.Add(InventoryItemType.Trophy, new TrophyInventory());
				inventories.Add(InventoryItemType.WarFieldTicket, new WarFieldTicketInventory());
				inventories.Add(InventoryItemType.GachaTicket3, new GachaTicketInventory(InventoryItemType.GachaTicket3));
				inventories.Add(InventoryItemType.GachaTicket4, new GachaTicketInventory(InventoryItemType.GachaTicket4));
				inventories.Add(InventoryItemType.GachaTicket5, new GachaTicketInventory(InventoryItemType.GachaTicket5));
				inventories.Add(InventoryItemType.GachaTicket6, new GachaTicketInventory(InventoryItemType.GachaTicket6));
				inventories.Add(InventoryItemType.GachaTicket7, new GachaTicketInventory(InventoryItemType.GachaTicket7));
				inventories.Add(InventoryItemType.TimeLimitedGachaTicket, new TimeLimitedGachaTicketInventory());
				inventories.Add(InventoryItemType.ConsumptionItem, new ConsumptionItemInventory());
				// Box gacha tickets use a single-entry inventory that GetBoxGachaInstance
				// configures per currency.
				inventories.Add(InventoryItemType.BoxGachaTicket, GetBoxGachaInstance(Landetix.TransactionObject.CurrencyID.BoxGachaTicket, InventoryItemType.BoxGachaTicket));
				inventories.Add(InventoryItemType.BoxGachaTicket_2nd, GetBoxGachaInstance(Landetix.TransactionObject.CurrencyID.BoxGachaTicket_2nd, InventoryItemType.BoxGachaTicket_2nd));

				isInitialized = true;
			}
		}

		/// <summary>
		/// Resets the registry rather than filling it: the dictionary is cleared and the flag
		/// dropped. The next lazy access then builds new inventories, and the earlier inventory
		/// objects can no longer be reached through this class.
		/// </summary>
		public static void Initialize()
		{
			isInitialized = false;
			inventories.Clear();
		}

		/// <summary>
		/// Returns null with a warning for a type that has no registered inventory; the ContainsKey
		/// check avoids the exception the indexer would throw.
		/// </summary>
		public static IInventory GetInventory(InventoryItemType inType)
		{
			CheckInitialized();

			IInventory inventory = (inventories.ContainsKey(inType)) ? inventories[inType] : null;
			if (inventory == null)
			{
				Debug.LogWarning("Can't find inventory class compatible with " + inType);
				return null;
			}

			return inventory;
		}

		/// <summary>
		/// Returns the first registered inventory whose runtime type is T, in dictionary
		/// enumeration order, or default(T) when none matches. When several inventories share a
		/// class, such as the gacha ticket ones, which one comes back depends on that order.
		/// </summary>
		public static T GetInventory<T>() where T : IInventory
		{
			CheckInitialized();
			foreach (var inventory in inventories.Values) {
				if (inventory is T) {
					return (T)inventory;
				}
			}
			return default(T);
		}

		public static List<IInventoryItem> GetAllInventoryItems()
		{
			return GetAllInventoryItems<IInventoryItem>();
		}

		/// <summary>
		/// Walks every inventory and keeps the items whose runtime type is T, so asking for
		/// IInventoryItem returns every item.
		/// </summary>
		public static List<T> GetAllInventoryItems<T>()
			where T : IInventoryItem
		{
			CheckInitialized();

			List<T> allItems = new List<T>();
			foreach(IInventory inventory in inventories.Values)
			{
				foreach(IInventoryItem item in inventory.Items)
				{
					if(item is T)
					{
						allItems.Add((T)item);
					}
				}
			}
			return allItems;
		}

		/// <summary>
		/// Appends matches to out_list without clearing it and returns that same list, so repeated
		/// calls accumulate items.
		/// </summary>
		public static List<T> GetAllInventoryItems<T>(List<T> out_list)
			where T : IInventoryItem
		{
			List<IInventoryItem> allItems = GetAllInventoryItems();
			foreach(IInventoryItem item in allItems)
			{
				if(item is T)
				{
					out_list.Add((T)item);
				}
			}
			return out_list;
		}

		public static List<IInventoryItem> GetInventoryItems(InventoryItemType inType)
		{
			return GetInventoryItems<IInventoryItem>(inType);
		}

		/// <summary>
		/// Indexes the dictionary directly, so inType must have a registered inventory. An
		/// unregistered type throws KeyNotFoundException instead of logging a warning as
		/// GetInventory does.
		/// </summary>
		public static List<T> GetInventoryItems<T>(InventoryItemType inType)
			where T : IInventoryItem
		{
			CheckInitialized();

			List<T> items = new List<T>();
			foreach(var item in inventories[inType].Items)
			{
				if(item is T)
				{
					items.Add((T)item);
				}
			}
			return items;
		}

		public static List<IInventoryItem> GetInventoryItems(InventoryItemType inType,
		                                                     List<IInventoryItem> out_list)
		{
			return GetInventoryItems<IInventoryItem>(inType, out_list);
		}

		/// <summary>
		/// Appends to out_list without clearing it, like the all-inventory overload, but only for
		/// one type.
		/// </summary>
		public static List<T> GetInventoryItems<T>(InventoryItemType inType,
		                                              List<T> out_list)
			where T : IInventoryItem
		{
			List<IInventoryItem> items = GetInventoryItems(inType);
			foreach(IInventoryItem item in items)
			{
				if(item is T)
				{
					out_list.Add((T)item);
				}
			}
			return out_list;
		}

		public static List<IInventoryItem> GetInventoryItems(InventoryItemType inType, uint inElementID)
		{
			return GetInventoryItems<IInventoryItem>(inType, inElementID);
		}

		/// <summary>
		/// Filters by ItemData.ElementID after the type filter. Several entries can share one
		/// element ID, so a list is returned.
		/// </summary>
		public static List<T> GetInventoryItems<T>(InventoryItemType inType, uint inElementID)
			where T : IInventoryItem
		{
			List<T> items = new List<T>();
			List<T> allItems = GetInventoryItems<T>(inType);
			foreach (T item in allItems)
			{
				if(item.ItemData.ElementID == inElementID)
				{
					items.Add(item);
				}
			}
			return items;
		}

		public static IInventoryItem GetInventoryItemByInstanceID(InventoryItemType inType,
		                                                          uint instanceID)
		{
			return GetInventoryItemByInstanceID<IInventoryItem>(inType, instanceID);
		}

		/// <summary>
		/// List.Find yields default(T), which is null for reference types, when no item has the
		/// instance ID.
		/// </summary>
		public static T GetInventoryItemByInstanceID<T>(InventoryItemType inType,
		                                                uint instanceID)
			where T : IInventoryItem
		{
			List<T> items = GetInventoryItems<T>(inType);
			T findItem = items.Find(delegate(T n) {
				return (n.InstanceID == instanceID);
			});
			return findItem;
		}

		/// <summary>
		/// Hands creation to the inventory for the type and returns whatever list it gives back.
		/// Returns null with a warning when the inventory is missing or its AddEntry returns null.
		/// </summary>
		public static List<IInventoryItem> AddEntry(InventoryItemType inType, uint inElementID, uint inCount = 1)
		{
			IInventory inventory = InventoryModel.GetInventory(inType);
			if (inventory == null) {
				Debug.LogWarning("failed to get inventory");
				return null;
			}

			List<IInventoryItem> items = inventory.AddEntry(inElementID, inCount);
			if (items == null) {
				Debug.LogWarning("Failed to create entry");
				return null;
			}

			return items;			 

		}

		/// <summary>
		/// Removes up to inCount units of one element, spreading the decrease across its entries in
		/// list order. Example: entries holding 3 and 4 with inCount 5 give removeCount = min(7, 5)
		/// = 5; the first entry drops by 3 and the second by 2, leaving it at 2.
		/// </summary>
		public static void RemoveEntry(InventoryItemType inType, uint inElementID, uint inCount = 1)
		{
			// Clamping to the total held means a request for more than exists removes everything
			// instead of failing. Zero held or zero requested returns early.
			uint removeCount = (uint)Mathf.Min(Count(inType, inElementID), inCount);
			if(removeCount == 0)
			{
				return;
			}

			IInventory inventory = InventoryModel.GetInventory(inType);
			if(inventory == null)
			{
				Debug.LogWarning("failed to get inventory");
				return;
			}

			List<IInventoryItem> items = GetInventoryItems(inType, inElementID);
			foreach(IInventoryItem item in items)
			{
				uint decreaseCount = (uint)Mathf.Min(item.Count, removeCount);
				// Decrease receives only decreaseCount, which never exceeds item.Count.
				item.Decrease(decreaseCount);
				removeCount -= decreaseCount;
				// Stopping here leaves later entries untouched once the request is met.
				if(removeCount == 0)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Removes one whole entry by instance ID, through the inventory that matches the item's
		/// own type; counts play no part.
		/// </summary>
		public static void RemoveEntry(IInventoryItem itemInstance)
		{
			IInventory inventory = InventoryModel.GetInventory(itemInstance.ItemData.ItemType);
			if (inventory == null) {
				Debug.LogWarning("failed to get inventory");
				return;
			}
			inventory.RemoveEntry(itemInstance.InstanceID);
		}

		/// <summary>
		/// InventoryWithOneEntry always holds exactly one item, so index 0 exists for every type
		/// registered with it.
		/// </summary>
		public static InventoryItemGold Gold()
		{
			return (InventoryItemGold)GetInventoryItems(InventoryItemType.Gold)[0];
		}

		public static InventoryItemMaterial Material()
		{
			return (InventoryItemMaterial)GetInventoryItems(InventoryItemType.Material)[0];
		}

		public static InventoryItemMoney Money()
		{
			return (InventoryItemMoney)GetInventoryItems(InventoryItemType.Money)[0];
		}
	
		public static InventoryItemGem Gem()
		{
			return (InventoryItemGem)GetInventoryItems(InventoryItemType.Gem)[0];
		}
	
		public static InventoryItemBoxGachaTicket BoxGachaTicket()
		{
			return (InventoryItemBoxGachaTicket)GetInventoryItems(InventoryItemType.BoxGachaTicket_2nd)[0];
		}

		public static InventoryItemSoldierCapacity SoldierCapacity()
		{
			return (InventoryItemSoldierCapacity)GetInventoryItems(InventoryItemType.SoldierCapacity)[0];
		}

		public static InventoryItemItemCapacity ItemCapacity()
		{
			return (InventoryItemItemCapacity)GetInventoryItems(InventoryItemType.ItemCapacity)[0];
		}

		public static InventoryItemStaminaCapacity StaminaCapacity()
		{
			return (InventoryItemStaminaCapacity)GetInventoryItems(InventoryItemType.StaminaCapacity)[0];
		}

		public static InventoryItemStamina Stamina()
		{
			return (InventoryItemStamina)GetInventoryItems(InventoryItemType.Stamina)[0];
		}

		public static InventoryItemBattlePower BattlePower()
		{
			return (InventoryItemBattlePower)GetInventoryItems(InventoryItemType.BattlePower)[0];
		}

		public static InventoryItemWarFieldTicket WarFieldTicket()
		{
			return (InventoryItemWarFieldTicket)GetInventoryItems(InventoryItemType.WarFieldTicket)[0];
		}

		public static InventoryItemBattlePowerRecoverItem BattleRecoverItem()
		{
			return (InventoryItemBattlePowerRecoverItem)GetInventoryItems(InventoryItemType.BattlePowerRecoverItem3)[0];
		}

		/// <summary>
		/// Maps rarity 3 to 7 onto the matching ticket type; any other rarity returns null.
		/// </summary>
		public static InventoryItemGachaTicket GachaTicket(uint rarity)
		{
			switch(rarity)
			{
			case 3:
				return (InventoryItemGachaTicket)GetInventoryItems(InventoryItemType.GachaTicket3)[0];
			case 4:
				return (InventoryItemGachaTicket)GetInventoryItems(InventoryItemType.GachaTicket4)[0];
			case 5:
				return (InventoryItemGachaTicket)GetInventoryItems(InventoryItemType.GachaTicket5)[0];
			case 6:
				return (InventoryItemGachaTicket)GetInventoryItems(InventoryItemType.GachaTicket6)[0];
			case 7:
				return (InventoryItemGachaTicket)GetInventoryItems(InventoryItemType.GachaTicket7)[0];
			}
			return null;		
		}

		public static InventoryItemTimeLimitedGachaTicket TimeLimitedGachaTicket(uint groupID, uint rarity)
		{
			// GetInventory<T> finds the registered TimeLimitedGachaTicketInventory, which is then
			// asked for the ticket matching both IDs.
			return GetInventory<TimeLimitedGachaTicketInventory>().GetByGroupIDAndRarity(groupID, rarity);
		}

		public static int CompareType(InventoryItemType a, InventoryItemType b)
		{
			return a.CompareTo(b);
		}

		/// <summary>
		/// Two nulls are equal and a single null is not. Otherwise items match when type, element
		/// ID and instance ID all agree, so two distinct objects can compare equal.
		/// </summary>
		public static bool IsEqual(IInventoryItem a, IInventoryItem b)
		{
			if (a == null || b == null) {
				return a == b;
			}
			return a.ItemData.ItemType == b.ItemData.ItemType
				&& a.ItemData.ElementID == b.ItemData.ElementID
				&& a.InstanceID == b.InstanceID;
		}

		public static bool HasItem(InventoryItemType inType, uint elementID)
		{
			return Count(inType, elementID) != 0;
		}

		/// <summary>
		/// Sums Count over every entry of the element, so an element split across entries is
		/// totalled. The result is zero when the element has no entries.
		/// </summary>
		public static uint Count(InventoryItemType inType, uint elementID)
		{
			return Count(inType, n => n.ItemData.ElementID == elementID);
		}

		public static uint Count(InventoryItemType inType, Predicate<IInventoryItem> cond)
		{
			uint count = 0;
			List<IInventoryItem> items = GetInventoryItems(inType).FindAll(cond);
			foreach(IInventoryItem item in items)
			{
				count += item.Count;
			}
			return count;
		}

		/// <summary>
		/// Reports the inventory's own ItemCount; for a single-entry inventory this is the count of
		/// its one item.
		/// </summary>
		public static uint Count(InventoryItemType inType)
		{
			var inventory = GetInventory(inType);
			return inventory.ItemCount;
		}

		/// <summary>
		/// A positive result means free slots and a negative one means over capacity. Example: 50
		/// characters against a SoldierCapacity count of 45 gives -5.
		/// </summary>
		public static int GetCharacterCapacityLeft()
		{
			int curCount = (int)Count(InventoryItemType.Character);
			int maxCount = (int)SoldierCapacity().Count;
			return (maxCount - curCount);
		}

		public static int GetCharacterCapacityExcess()
		{
			// Turns a negative remainder into a positive excess and anything else into zero: -5
			// becomes 5, and 3 becomes 0.
			int capacityLeft = GetCharacterCapacityLeft();
			capacityLeft = (capacityLeft < 0) ? -capacityLeft : 0;
			return capacityLeft;
		}

		public static bool IsCharacterCountAboveCapacity()
		{
			return (GetCharacterCapacityLeft() < 0);
		}

		/// <summary>
		/// Unlike the checks above, this compares against MaxCount and is true when the count
		/// reaches it, not only when it exceeds it. For example, 60 characters with MaxCount 60
		/// returns true.
		/// </summary>
		public static bool IsCharacterCountAboveMaxCapacity()
		{
			int curCount = (int)Count(InventoryItemType.Character);
			int maxCount = (int)SoldierCapacity().MaxCount;
			return (curCount >= maxCount);
		}

		/// <summary>
		/// The loaded Dao of the type, or null when none is loaded.
		/// </summary>
		public static DaoType GetDao<DaoType>() where DaoType : TeldaRel.Transaction.Dao
		{
			return TeldaRel.Transaction.Dao.GetInstance<DaoType>();
		}

		/// <summary>
		/// Returns null without a warning when the Dao is not loaded. Returns null with a warning
		/// when the Dao is loaded but has no entry with that ID.
		/// </summary>
		public static DaoEntryType GetDaoEntry<DaoType, DaoEntryType>(uint ID)
			where DaoType : TeldaRel.Transaction.Dao
			where DaoEntryType : TeldaRel.Transaction.DaoEntry
		{
			DaoType dao = GetDao<DaoType>();
			if (dao != null)
			{
				DaoEntryType entry = dao.GetFirstMatchedEntry<DaoEntryType>(n => n.ID == ID);
				if (entry == null) {
					Debug.LogWarning("Don't find daoEntry of " + typeof(DaoEntryType).Name + " ID: " + ID);
				}
				return entry;
			}
			return null;    
		}

		public static DaoEntryType GetDaoEntry<DaoType, DaoEntryType>(Predicate<DaoEntryType> cond)
			where DaoType : TeldaRel.Transaction.Dao
			where DaoEntryType : TeldaRel.Transaction.DaoEntry
		{
			DaoType dao = GetDao<DaoType>();
			if (dao != null)
			{
				DaoEntryType entry = dao.GetFirstMatchedEntry<DaoEntryType>(cond);
				if (entry == null) {
					Debug.LogWarning("Don't find daoEntry of " + typeof(DaoEntryType).Name);
				}
				return entry;
			}
			return null;
		}

		/// <summary>
		/// Works like the predicate overload of GetDaoEntry but takes the last matching entry,
		/// through GetLastMatchedEntry.
		/// </summary>
		public static DaoEntryType GetDaoEntryAtLast<DaoType, DaoEntryType>(Predicate<DaoEntryType> cond)
			where DaoType : TeldaRel.Transaction.Dao
			where DaoEntryType : TeldaRel.Transaction.DaoEntry
		{
			DaoType dao = GetDao<DaoType>();
			if (dao != null)
			{
				DaoEntryType entry = dao.GetLastMatchedEntry<DaoEntryType>(cond);
				if (entry == null) {
					Debug.LogWarning("Don't find daoEntry of " + typeof(DaoEntryType).Name);
				}
				return entry;
			}
			return null;
		}

		/// <summary>
		/// Builds a single-entry inventory, sets the currency and item type on its one item, then
		/// calls Initialize on that item. This gives each of the two box gacha types its own
		/// configured ticket.
		/// </summary>
		public static IInventory GetBoxGachaInstance(Landetix.TransactionObject.CurrencyID currencyID, InventoryItemType itemType)
		{
			InventoryWithOneEntry<InventoryItemBoxGachaTicket> inventory = new InventoryWithOneEntry<InventoryItemBoxGachaTicket>();
			List<IInventoryItem> items = inventory.Items;
			foreach( IInventoryItem item in items )
			{
				(item as InventoryItemBoxGachaTicket).CurrencyID = currencyID;
				(item as InventoryItemBoxGachaTicket).ItemType = itemType;
				(item as InventoryItemBoxGachaTicket).Initialize();
			}
			
			return inventory;
		}
	
	}
}
