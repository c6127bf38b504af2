/*
 * Holds one deck's name, stored under the deck number as its ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserDeckDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserDeckDataEntry() {}

		public UserDeckDataEntry(IDictionary dict) : base(dict) {}

		/// <summary>
		/// The byte deck number widens into the uint ID, and Name starts empty rather than null.
		/// </summary>
		public UserDeckDataEntry(byte deckID)
		{
			ID = deckID;
			Name = string.Empty;
		}

		public string Name { get; set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// name must be present and non-null, since ToString is called on it directly.
			Name = dict["name"].ToString();
		}
	}
}
