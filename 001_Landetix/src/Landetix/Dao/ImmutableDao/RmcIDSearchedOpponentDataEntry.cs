using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class RmcIDSearchedOpponentDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public RmcIDSearchedOpponentDataEntry() {}

		public RmcIDSearchedOpponentDataEntry(IDictionary dict) : base(dict) {}

		public bool IsValid { get; private set; }

		public List<UserFacilityDataEntry> SearchedFacilityDataList { get; private set; }

		/// <summary> The player's main unit; null when the player has none, or UserMainUnitDataEntry.Validate refuses it. </summary>
		public UserMainUnitDataEntry SearchedMainUnitData { get; private set; }

		/// <summary> Reads a player of the server's answer: its player_id, and in player_data its saved UserMainUnitData and UserFacilityData. </summary>
		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["player_id"]);
			IDictionary playerData = (dict["player_data"] as IDictionary) ?? new Hashtable();
			SearchedMainUnitData = PlayerDaoEntry.Rows(playerData, "UserMainUnitData").ConvertAll(row => new UserMainUnitDataEntry(row))
				.Find(e => UserMainUnitDataEntry.Validate == null || UserMainUnitDataEntry.Validate(e));
			SearchedFacilityDataList = PlayerDaoEntry.Rows(playerData, "UserFacilityData").ConvertAll(row => new UserFacilityDataEntry(row));
			IsValid = SearchedMainUnitData != null;
		}
	}
}
