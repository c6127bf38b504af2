/*
 * Maps one login-bonus row, a dictionary of decoded values, onto typed read-only properties and
 * turns each of its prizes into a LoginBonusPrize object.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.ImmutableDao
{
	public class LoginBonusEntry : TeldaRel.Transaction.DaoEntry
	{
		public LoginBonusEntry() {}

		public LoginBonusEntry(IDictionary dict) : base(dict) {}

		public uint MaxCount { get; private set; }

		public string Name { get; private set; }

		public string NameForApis { get; private set; }

		public List<LoginBonusPrize> Prizes { get; private set; }

		public bool RepeatWithCount { get; private set; }

		public long ResetAt { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			MaxCount = Convert.ToUInt32(dict["max_count"]);
			Name = Convert.ToString(dict["name"]);
			NameForApis = Convert.ToString(dict["name_for_apis"]);
			RepeatWithCount = Convert.ToBoolean(dict["repeat_with_count"]);
			ResetAt = Convert.ToInt64(dict["reset_at"]);
			// A fresh list is made on every Init, so a repeated call replaces the prizes instead
			// of appending to them. Each prizes element must be a dictionary, because the loop
			// casts it to IDictionary.
			Prizes = new List<LoginBonusPrize>();
			foreach (IDictionary prize in (IList)dict["prizes"])
			{
				Prizes.Add(new LoginBonusPrize(prize));
			}
		}
	}
}
