/*
 * One favorite trophy slot: the slot number and the trophy placed there, if any.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserFavoriteTrophyDataEntry : TeldaRel.Transaction.DaoEntry, IUserFavoriteTrophyDataEntry
	{
		public UserFavoriteTrophyDataEntry() {}

		public UserFavoriteTrophyDataEntry(IDictionary dict) : base(dict) {}

		public byte SlotID { get; set; }

		/// <summary> The trophy set in the slot; null when the slot is empty. </summary>
		public uint? TrophyID { get; set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			SlotID = Convert.ToByte(dict["slot_id"]);
			// A null trophy_id stays null instead of being turned into 0 by Convert, so an empty
			// slot remains distinct from trophy 0.
			TrophyID = dict["trophy_id"] == null ? (uint?)null : Convert.ToUInt32(dict["trophy_id"]);
		}
	}
}
