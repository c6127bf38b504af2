/*
 * One row pairing an ID with a probability, which Init reads as a float.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class FirstAttackSpecialFeatureMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public FirstAttackSpecialFeatureMasterEntry() {}

		public FirstAttackSpecialFeatureMasterEntry(IDictionary dict) : base(dict) {}

		public float Probability { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// Convert.ToSingle takes whatever number the data gives, and Init does not clamp it to
			// any range.
			Probability = Convert.ToSingle(dict["probability"]);
		}
	}
}
