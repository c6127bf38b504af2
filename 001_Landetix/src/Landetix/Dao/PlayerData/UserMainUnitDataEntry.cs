using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserMainUnitDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserMainUnitDataEntry() {}

		public UserMainUnitDataEntry(IDictionary dict) : base(dict) {}

		public Dictionary<byte, MinimalCharacterData> Characters { get; set; }

		public uint MainUnitStrength { get; set; }

		/// <summary> Set after login to check the entries read from other players' data; null checks nothing. </summary>
		public static Func<UserMainUnitDataEntry, bool> Validate;

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			MainUnitStrength = Convert.ToUInt32(dict["main_unit_strength"]);
		}
	}
}
