/*
 * Maps one parameter rank row to an ID, a Name and a LowerThreshold. The threshold is read as
 * uint, so a negative lower_threshold throws OverflowException during Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CharacterParameterRankMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public CharacterParameterRankMasterEntry() {}

		public CharacterParameterRankMasterEntry(IDictionary dict) : base(dict) {}

		public uint LowerThreshold { get; private set; }

		public string Name { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			LowerThreshold = Convert.ToUInt32(dict["lower_threshold"]);
			Name = Convert.ToString(dict["name"]);
		}
	}
}
