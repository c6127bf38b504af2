/*
 * Parses login bonus prizes: each prize carries a required count, an optional inventory message
 * and an optional list of item dictionaries, and its first item serves as the representative one.
 */
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.ImmutableDao {

	/// <summary>
	/// Prize item.
	/// </summary>
	public class LoginBonusPrizeItem {

		/// <summary>
		/// All four fields are required and parsed from their ToString form, so a missing key or a
		/// non-numeric value throws.
		/// </summary>
		public LoginBonusPrizeItem(IDictionary dict) {
			Name = dict["item_name"].ToString();
			Value = int.Parse(dict["item_value"].ToString());
			Count = int.Parse(dict["item_count"].ToString());
			Type = int.Parse(dict["item_type"].ToString());
		}

		public string Name {get; private set;}
		public int Value {get; private set;}
		public int Count {get; private set;}
		public int Type {get; private set;}

		public override string ToString ()
		{
			return string.Format ("[LoginBonusPrizeItem: Name={0}, Value={1}, Count={2}, Type={3}]", Name, Value, Count, Type);
		}
	}

	public class LoginBonusPrize {
		public LoginBonusPrize(IDictionary dict) {

			RequiredCount = int.Parse(dict["required_count"].ToString());

			if (dict["inventory_message"] == null) {
				InventoryMessage = string.Empty;
			} else {
				InventoryMessage = dict["inventory_message"].ToString();
			}

			// Without an items key Items stays null rather than empty; every element of the list
			// must be a dictionary, or the foreach cast throws.
			if (dict.Contains("items")) {
				IList list = (IList)dict["items"];
				List<LoginBonusPrizeItem> itemList = new List<LoginBonusPrizeItem>();
  			foreach (IDictionary d in list) {
					itemList.Add(new LoginBonusPrizeItem(d));
				}
				Items = itemList.ToArray();
			} else {
				Items = null;
			}
		}

		public int RequiredCount {get; private set;}
		public string InventoryMessage {get; private set;}
		public LoginBonusPrizeItem[] Items {get; private set;}
		/// <summary>
		/// Returns Items[0], or null when Items is null or has no elements.
		/// </summary>
		public LoginBonusPrizeItem RepresentativePrizeItem {
			get {
				if (Items != null && Items.Length > 0) {
					return Items[0];
				} else {
					return null;
				}
			}
		}

		public override string ToString ()
		{
			// Items prints as its array type name, not its contents.
			return string.Format ("[LoginBonusPrize: RequiredCount={0}, InventoryMessage={1}, Items={2}, Item={3}]", RequiredCount, InventoryMessage, Items, RepresentativePrizeItem);
		}
	}

	public class LoginBonusDao : TeldaRel.Transaction.ImmutableDaoBase<LoginBonusEntry> {
		public LoginBonusDao(IList list) : base(list) {}
		public LoginBonusDao(IDictionary dict) : base(dict) {}
	}
}
