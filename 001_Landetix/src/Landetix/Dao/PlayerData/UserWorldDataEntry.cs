/*
 * One world's record in the player data: its world ID and whether the world's unlock dialog has
 * been shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserWorldDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserWorldDataEntry() {}

		public UserWorldDataEntry(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Uses the world ID as the entry ID too, so a new entry is keyed by its world.
		/// </summary>
		public UserWorldDataEntry(uint worldID) { ID = worldID; WorldID = worldID; }

		public bool IsShownUnlockDialog { get; set; }

		public uint WorldID { get; private set; }

		/// <summary>
		/// Reads world_id apart from id, so a loaded row keeps the ID it was saved with.
		/// </summary>
		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			IsShownUnlockDialog = Convert.ToBoolean(dict["is_shown_unlock_dialog"]);
			WorldID = Convert.ToUInt32(dict["world_id"]);
		}
	}
}
