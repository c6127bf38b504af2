/*
 * Holds one grade row, made of a category and a name, which Init reads from a raw dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class GradeMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public GradeMasterEntry() {}

		public GradeMasterEntry(IDictionary dict) : base(dict) {}

		public Landetix.Dao.MasterData.GradeCategory Category { get; private set; }

		public string Name { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// category goes through a 64-bit integer before the enum cast, so an unnamed number is
			// kept rather than rejected.
			Category = (Landetix.Dao.MasterData.GradeCategory)Convert.ToInt64(dict["category"]);
			Name = Convert.ToString(dict["name"]);
		}
	}
}
