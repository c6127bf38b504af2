/*
 * Holds the player's war-field records and looks them up by war-field ID. FindByWarFieldID returns
 * the first entry whose WarFieldID matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserWarFieldData : TeldaRel.Transaction.MutableDaoBase<UserWarFieldDataEntry>
	{
		public UserWarFieldData(IList list) : base(list) {}
		public UserWarFieldData(IDictionary dict) : base(dict) {}

		public UserWarFieldDataEntry FindByWarFieldID(uint warFieldID)
		{
			return GetFirstMatchedEntry<UserWarFieldDataEntry>(e => e.WarFieldID == warFieldID);
		}

	}
}
