/*
 * Reads one enemy unit set condition row into typed values: set and map group IDs, an optional
 * Clan, rarity bounds, a unit count, and two sets of byte and int codes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldChainEnemyUnitSetConditionMasterEntry : TeldaRel.Transaction.DaoEntry, IWarFieldEnemyUnitSetConditionData
	{
		public WarFieldChainEnemyUnitSetConditionMasterEntry() {}

		public WarFieldChainEnemyUnitSetConditionMasterEntry(IDictionary dict) : base(dict) {}

		public uint SetID { get; private set; }

		public uint MapGroup { get; private set; }

		public uint? Clan { get; private set; }

		public HashSet<byte> AttributeSet { get; private set; }

		public HashSet<int> AbnormalStateSet { get; private set; }

		public uint MinRarity { get; private set; }

		public uint MaxRarity { get; private set; }

		public uint UnitNum { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			SetID = Convert.ToUInt32(dict["set_id"]);
			MapGroup = Convert.ToUInt32(dict["map_group"]);
			// Clan stays null when the column is null or missing, which keeps a null column apart
			// from a stored 0.
			Clan = dict["clan"] == null ? (uint?)null : Convert.ToUInt32(dict["clan"]);
			// The direct (IList) cast treats null as an empty list but throws InvalidCastException
			// for any other non-list value. Repeated codes collapse, so [2, 2, 5] gives the set
			// {2, 5}, and a code above 255 throws OverflowException.
			AttributeSet = new HashSet<byte>(((IList)dict["attribute_set"] ?? new object[0]).Cast<object>().Select(Convert.ToByte));
			AbnormalStateSet = new HashSet<int>(((IList)dict["abnormal_state_set"] ?? new object[0]).Cast<object>().Select(Convert.ToInt32));
			MinRarity = Convert.ToUInt32(dict["min_rarity"]);
			MaxRarity = Convert.ToUInt32(dict["max_rarity"]);
			UnitNum = Convert.ToUInt32(dict["unit_num"]);
		}
	}
}
