/*
 * Holds one present of the user's present box. It keeps the message, the item's name, value,
 * count, type and inventory type, and when the present was created and received. Init reads a row,
 * and the nine-value constructor builds an entry that is already received. Clone and Receive let
 * callers copy an entry or mark it received.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.MutableDao
{
	public class UserPresentBoxEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserPresentBoxEntry() {}

		public UserPresentBoxEntry(IDictionary dict) : base(dict) {}

		/// <summary> A copy of a received present for the history of received ones. </summary>
		public UserPresentBoxEntry(uint id, string message, string itemName, uint itemValue, uint itemCount, uint itemType, uint inventoryType, int createdAt, long receivedAt)
		{
			ID = id;
			Message = message;
			ItemName = itemName;
			ItemValue = itemValue;
			ItemCount = itemCount;
			ItemType = itemType;
			InventoryType = inventoryType;
			CreatedAt = createdAt;
			ReceivedAt = receivedAt;
			IsReceived = true;
		}

		public int CreatedAt { get; private set; }

		public uint InventoryType { get; private set; }

		public uint ItemCount { get; private set; }

		public string ItemName { get; private set; }

		public uint ItemType { get; private set; }

		public uint ItemValue { get; private set; }

		public string Message { get; private set; }

		/// <summary> When the present was received; 0 while it is not. </summary>
		public long ReceivedAt { get; private set; }

		/// <summary>
		/// MemberwiseClone makes a shallow copy. The fields declared here are value types or
		/// strings, so calling Receive on the copy leaves the original's state as it was.
		/// </summary>
		public UserPresentBoxEntry Clone()
		{
			return (UserPresentBoxEntry)MemberwiseClone();
		}

		public bool IsReceived { get; private set; }

		/// <summary>
		/// Sets only the flag; ReceivedAt keeps its value.
		/// </summary>
		public void Receive()
		{
			IsReceived = true;
		}


		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			IsReceived = Convert.ToBoolean(dict["is_received"]);
			CreatedAt = Convert.ToInt32(dict["created_at"]);
			InventoryType = Convert.ToUInt32(dict["inventory_type"]);
			ItemCount = Convert.ToUInt32(dict["item_count"]);
			ItemName = Convert.ToString(dict["item_name"]);
			ItemType = Convert.ToUInt32(dict["item_type"]);
			ItemValue = Convert.ToUInt32(dict["item_value"]);
			Message = Convert.ToString(dict["message"]);
			ReceivedAt = Convert.ToInt64(dict["received_at"]);
		}
	}
}
