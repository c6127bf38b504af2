/*
 * Holds the score record of a war-field chain. The area IDs the player has occupied are kept in a
 * list that the three area methods manage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserWarFieldChainScoreDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserWarFieldChainScoreDataEntry() {}

		public UserWarFieldChainScoreDataEntry(IDictionary dict) : base(dict) {}

		public int DefeatUnitCount { get; set; }

		public uint HighScore { get; set; }

		public List<byte> RareUnitIDs { get; set; }

		public uint Score { get; set; }

		public void AddOccupiedAreaID(uint areaID)
		{
			// Adding only absent IDs keeps this path free of repeats, so adding 5 twice leaves one
			// 5. Contains scans the list, so each add costs its length.
			if (!OccupiedAreaIDs.Contains(areaID))
			{
				OccupiedAreaIDs.Add(areaID);
			}
		}

		public void ClearOccupiedAreaIDs()
		{
			OccupiedAreaIDs.Clear();
		}

		public bool HasOccupiedAreaID(uint areaID)
		{
			return OccupiedAreaIDs.Contains(areaID);
		}

		public List<uint> OccupiedAreaIDs { get; private set; } = new List<uint>();

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			DefeatUnitCount = Convert.ToInt32(dict["defeat_unit_count"]);
			HighScore = Convert.ToUInt32(dict["high_score"]);
			// Init swaps in a new list, so a list taken earlier from OccupiedAreaIDs no longer
			// belongs to the entry.
			OccupiedAreaIDs = IDs(dict["occupied_area_ids"]);
			RareUnitIDs = Read<List<byte>>(dict["rare_unit_ids"]);
			Score = Convert.ToUInt32(dict["score"]);
		}
	}
}
