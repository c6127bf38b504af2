/*
 * Reads one user message row: the message text and an Order number kept as an int.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class UserMessageMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserMessageMasterEntry() {}

		public UserMessageMasterEntry(IDictionary dict) : base(dict) {}

		public string Message { get; private set; }

		public int Order { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Message = Convert.ToString(dict["message"]);
			// Order is only stored and this type never sorts by it. A null order converts to 0.
			Order = Convert.ToInt32(dict["order"]);
		}
	}
}
