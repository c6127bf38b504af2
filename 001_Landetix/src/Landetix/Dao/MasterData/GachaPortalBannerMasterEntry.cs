/*
 * One gacha portal banner row: messages, image, sort order, time window, several enum codes and a
 * comma-separated list of featured content IDs. Init reads the enum codes first, then parses the
 * ID text into ParsedFeaturedContentIDs right after reading it, then reads the rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class GachaPortalBannerMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public GachaPortalBannerMasterEntry() {}

		public GachaPortalBannerMasterEntry(IDictionary dict) : base(dict) {}

		public uint Class { get; private set; }

		public Landetix.Dao.MasterData.CurrencyType CurrencyType { get; private set; }

		public int EndTime { get; private set; }

		public string FeaturedContentIDs { get; private set; }

		public string GachaHeaderMessage { get; private set; }

		public string GlobalMenuMessage { get; private set; }

		public int GroupKey { get; private set; }

		public Landetix.Dao.MasterData.Identification Identification { get; private set; }

		public uint ImageID { get; private set; }

		public bool IsValidPeriod { get; private set; }

		public string Message { get; private set; }

		/// <summary>
		/// Only Init fills this list, and duplicate IDs in the text are kept.
		/// </summary>
		public List<uint> ParsedFeaturedContentIDs { get; private set; }

		public Landetix.Dao.MasterData.ProductType ProductType { get; private set; }

		public uint SortID { get; private set; }

		public int StartTime { get; private set; }

		public uint TicketGroupID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// All three enum codes go through Convert.ToInt64 before the cast, and the cast does
			// not check that the enum defines the value.
			CurrencyType = (Landetix.Dao.MasterData.CurrencyType)Convert.ToInt64(dict["currency_type"]);
			Identification = (Landetix.Dao.MasterData.Identification)Convert.ToInt64(dict["identification"]);
			ProductType = (Landetix.Dao.MasterData.ProductType)Convert.ToInt64(dict["product_type"]);
			Class = Convert.ToUInt32(dict["class"]);
			EndTime = Convert.ToInt32(dict["end_time"]);
			// FeaturedContentIDs must be set before the parse below, which reads it.
			FeaturedContentIDs = Convert.ToString(dict["featured_content_i_ds"]);
			// The IDs as the text lists them, comma separated ("0" when the banner has none).
			ParsedFeaturedContentIDs = new List<uint>();
			// RemoveEmptyEntries drops the empty piece between doubled commas and Trim strips
			// spaces, so "1, 2,,3" gives 1, 2 and 3. A piece of only spaces, or one that is not a
			// number, makes Convert.ToUInt32 throw and stops Init.
			foreach (string featuredContentID in FeaturedContentIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				ParsedFeaturedContentIDs.Add(Convert.ToUInt32(featuredContentID.Trim()));
			}
			GachaHeaderMessage = Convert.ToString(dict["gacha_header_message"]);
			GlobalMenuMessage = Convert.ToString(dict["global_menu_message"]);
			GroupKey = Convert.ToInt32(dict["group_key"]);
			ImageID = Convert.ToUInt32(dict["image_id"]);
			IsValidPeriod = Convert.ToBoolean(dict["is_valid_period"]);
			Message = Convert.ToString(dict["message"]);
			SortID = Convert.ToUInt32(dict["sort_id"]);
			StartTime = Convert.ToInt32(dict["start_time"]);
			TicketGroupID = Convert.ToUInt32(dict["ticket_group_id"]);
		}
	}
}
