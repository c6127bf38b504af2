using System;
using System.Collections;

namespace Landetix.Dao.MutableDao
{
	/// <summary> One item of an achievement's prize: which item (name, value, type) and how many. </summary>
	public class AchievementItem
	{
		public AchievementItem(IDictionary dict)
		{
			ItemName = Convert.ToString(dict["item_name"]);
			ItemValue = Convert.ToUInt32(dict["item_value"]);
			ItemType = Convert.ToUInt32(dict["item_type"]);
			ItemCount = Convert.ToUInt32(dict["item_count"]);
		}

		public string ItemName { get; private set; }

		public uint ItemValue { get; private set; }

		public uint ItemType { get; private set; }

		public uint ItemCount { get; private set; }

		public override string ToString()
		{
			return string.Format("[{0} {1}/{2} x{3}]", ItemName, ItemType, ItemValue, ItemCount);
		}
	}
}
