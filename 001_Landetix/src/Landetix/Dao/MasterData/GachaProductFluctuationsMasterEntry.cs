/*
 * One gacha product row for a group key and class: its button text, gacha type, labels,
 * consecutive count and the purchase-count range it applies to. IsValid tests a caller's purchase
 * count against MinPurchaseTimes and MaxPurchaseTimes, which only Init sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class GachaProductFluctuationsMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public GachaProductFluctuationsMasterEntry() {}

		public GachaProductFluctuationsMasterEntry(IDictionary dict) : base(dict) {}

		public string ButtonMessage { get; private set; }

		public uint Class { get; private set; }

		public int Consecutive { get; private set; }

		public Landetix.Dao.MasterData.GachaType GachaType { get; private set; }

		public int GroupKey { get; private set; }

		public bool IsRepeat { get; private set; }

		public Landetix.Dao.MasterData.ProductLabel ProductLabel { get; private set; }

		public int PurchaseTimes { get; private set; }

		public int SakashoProductLabel { get; private set; }

		/// <summary>
		/// With Min 3 and Max 5, a count of 4 passes, 6 fails unless IsRepeat is true, and 2 fails
		/// either way.
		/// </summary>
		public bool IsValid(int purchaseTimes)
		{
			// A row applies from its first purchase count on; a repeating row has no upper bound.
			return MinPurchaseTimes <= purchaseTimes && (IsRepeat || purchaseTimes <= MaxPurchaseTimes);
		}

		public int MinPurchaseTimes { get; private set; }

		public int MaxPurchaseTimes { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// The gacha type and product label codes are read as 64-bit integers before the enum
			// cast, which does not check the value.
			GachaType = (Landetix.Dao.MasterData.GachaType)Convert.ToInt64(dict["gacha_type"]);
			ProductLabel = (Landetix.Dao.MasterData.ProductLabel)Convert.ToInt64(dict["product_label"]);
			// Neither bound is checked against the other, and PurchaseTimes is read apart from
			// both and not used by IsValid.
			MaxPurchaseTimes = Convert.ToInt32(dict["max_purchase_times"]);
			MinPurchaseTimes = Convert.ToInt32(dict["min_purchase_times"]);
			ButtonMessage = Convert.ToString(dict["button_message"]);
			Class = Convert.ToUInt32(dict["class"]);
			Consecutive = Convert.ToInt32(dict["consecutive"]);
			GroupKey = Convert.ToInt32(dict["group_key"]);
			IsRepeat = Convert.ToBoolean(dict["is_repeat"]);
			PurchaseTimes = Convert.ToInt32(dict["purchase_times"]);
			SakashoProductLabel = Convert.ToInt32(dict["sakasho_product_label"]);
		}
	}
}
