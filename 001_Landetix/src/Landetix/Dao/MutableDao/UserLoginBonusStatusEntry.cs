/*
 * Holds one login bonus status: whether the next bonus can be received, the count, and when the
 * last one was received.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.MutableDao
{
	public class UserLoginBonusStatusEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserLoginBonusStatusEntry() {}

		public UserLoginBonusStatusEntry(IDictionary dict) : base(dict) {}

		public bool CanReceiveNext { get; private set; }

		public int Count { get; private set; }

		public int LastReceivedAt { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CanReceiveNext = Convert.ToBoolean(dict["can_receive_next"]);
			Count = Convert.ToInt32(dict["count"]);
			// LastReceivedAt goes through Convert.ToInt32, so a value beyond the range of int
			// throws.
			LastReceivedAt = Convert.ToInt32(dict["last_received_at"]);
		}
	}
}
