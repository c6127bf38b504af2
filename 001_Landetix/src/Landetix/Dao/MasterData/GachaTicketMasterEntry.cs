/*
 * Holds one ticket row. Init reads it from a raw dictionary: the ID, the ticket type, the open and
 * close times, the group ID and name, the image, the rarity and three display texts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class GachaTicketMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public GachaTicketMasterEntry() {}

		public GachaTicketMasterEntry(IDictionary dict) : base(dict) {}

		public long ClosedAt { get; private set; }

		public string Description { get; private set; }

		public GachaTicketMasterEntry.Type GachaTicketType { get; private set; }

		public uint GroupID { get; private set; }

		public string GroupName { get; private set; }

		public uint ImageID { get; private set; }

		public string Name { get; private set; }

		public long OpenedAt { get; private set; }

		public uint Rarity { get; private set; }

		public string ShortName { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// Type has a single member, TimeLimitedGachaTicket, with value 0, so any other number
			// in gacha_ticket_type still casts but matches no member.
			GachaTicketType = (GachaTicketMasterEntry.Type)Convert.ToInt64(dict["gacha_ticket_type"]);
			// closed_at and opened_at are kept as signed 64-bit values, and a null in either one
			// converts to 0.
			ClosedAt = Convert.ToInt64(dict["closed_at"]);
			Description = Convert.ToString(dict["description"]);
			GroupID = Convert.ToUInt32(dict["group_id"]);
			GroupName = Convert.ToString(dict["group_name"]);
			ImageID = Convert.ToUInt32(dict["image_id"]);
			Name = Convert.ToString(dict["name"]);
			OpenedAt = Convert.ToInt64(dict["opened_at"]);
			Rarity = Convert.ToUInt32(dict["rarity"]);
			ShortName = Convert.ToString(dict["short_name"]);
		}
	
		/// <summary>
		/// With no explicit values, the only member is numbered 0.
		/// </summary>
		public enum Type
		{
			TimeLimitedGachaTicket
		}
	}
}
