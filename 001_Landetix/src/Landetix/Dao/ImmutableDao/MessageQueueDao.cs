/*
 * Typed collection of MessageQueueDaoEntry rows. Both constructors hand a list of rows or a single
 * dictionary straight to ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class MessageQueueDao : TeldaRel.Transaction.ImmutableDaoBase<MessageQueueDaoEntry>
	{
		public MessageQueueDao(IList list) : base(list) {}
		public MessageQueueDao(IDictionary dict) : base(dict) {}

	}
}
