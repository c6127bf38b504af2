using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserItemCollectionDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserItemCollectionDataEntry() {}

		public UserItemCollectionDataEntry(IDictionary dict) : base(dict) {}

		public UserItemCollectionDataEntry(uint id)
		{
			ID = id;
		}

		/// <summary> How many of each item the player has had, and whether it was looked at. </summary>
		public List<Record> Records { get; private set; } = new List<Record>();

		/// <summary> Called when a record changes, so the Dao is sent again. </summary>
		internal Action OnChanged;

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			foreach (IDictionary record in (dict["records"] as IList) ?? new object[0])
			{
				Records.Add(new Record(this, Convert.ToString(record["item_type_id"]), Convert.ToUInt32(record["element_id"]))
				{
					Count = Convert.ToUInt32(record["count"]),
					IsChecked = Convert.ToBoolean(record["is_checked"]),
				});
			}
		}

		public class Record
		{
			private readonly UserItemCollectionDataEntry owner;

			public Record(UserItemCollectionDataEntry owner, string itemTypeID, uint elementID)
			{
				this.owner = owner;
				ItemTypeID = itemTypeID;
				ElementID = elementID;
			}

			/// <summary> The item's master data name. </summary>
			public string ItemTypeID { get; private set; }

			public uint ElementID { get; private set; }

			public uint Count { get; internal set; }

			public bool IsChecked { get; internal set; }

			/// <summary> Counts count more of the item; gives the new count. </summary>
			public uint Increment(uint count)
			{
				Count += count;
				Changed();
				return Count;
			}

			public void Check()
			{
				IsChecked = true;
				Changed();
			}

			private void Changed()
			{
				if (owner.OnChanged != null)
				{
					owner.OnChanged();
				}
			}
		}
	}
}
