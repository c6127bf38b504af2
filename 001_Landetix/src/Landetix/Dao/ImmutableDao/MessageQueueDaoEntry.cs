/*
 * Reads one queued message row: its id, its creation time, its sender and the message body as a
 * dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class MessageQueueDaoEntry : TeldaRel.Transaction.DaoEntry
	{
		public MessageQueueDaoEntry() {}

		public MessageQueueDaoEntry(IDictionary dict) : base(dict) {}

		public long CreatedAt { get; private set; }

		public uint FromPlayerId { get; private set; }

		/// <summary> The message's keys and values (sent as a JSON object). </summary>
		public IDictionary Message { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CreatedAt = Convert.ToInt64(dict["created_at"]);
			FromPlayerId = Convert.ToUInt32(dict["from_player_id"]);
			// The body may arrive already decoded or as JSON text. Text is parsed with MiniJSON,
			// so {"a":1} gives a one-key dictionary, and a parse result that is not an object
			// leaves Message null.
			Message = dict["message"] as IDictionary ?? MiniJSON.Json.Deserialize(Convert.ToString(dict["message"])) as IDictionary;
		}
	}
}
