/*
 * Holds one row of required items for a group and level, together with a limit break level
 * quantity. Init builds the RequiredItems list from a nested list of dictionaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class LimitBreakRequiredItemMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public LimitBreakRequiredItemMasterEntry() {}

		public LimitBreakRequiredItemMasterEntry(IDictionary dict) : base(dict) {}

		public uint Level { get; private set; }

		public uint LimitBreakLevelQuantity { get; private set; }

		public List<RequiredItem> RequiredItems { get; private set; }

		public uint GroupID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			GroupID = Convert.ToUInt32(dict["group_id"]);
			Level = Convert.ToUInt32(dict["level"]);
			LimitBreakLevelQuantity = Convert.ToUInt32(dict["limit_break_level_quantity"]);
			// A new list is made on every Init, so calling Init again replaces the items instead
			// of appending to them.
			RequiredItems = new List<RequiredItem>();
			// A missing or non-list required_items gives an empty list. Each element must be an
			// IDictionary, or the cast throws InvalidCastException.
			foreach (object item in (dict["required_items"] as IList) ?? new object[0])
			{
				RequiredItems.Add(new RequiredItem((IDictionary)item));
			}
		}
	}
}
