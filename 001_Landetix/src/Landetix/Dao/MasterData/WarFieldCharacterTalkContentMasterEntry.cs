/*
 * Reads one talk content row: the talk it belongs to, a Bank string and a PlayOrder value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldCharacterTalkContentMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public WarFieldCharacterTalkContentMasterEntry() {}

		public WarFieldCharacterTalkContentMasterEntry(IDictionary dict) : base(dict) {}

		public string Bank { get; private set; }

		public int PlayOrder { get; private set; }

		public uint TalkID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			TalkID = Convert.ToUInt32(dict["talk_id"]);
			Bank = Convert.ToString(dict["bank"]);
			// PlayOrder is an int, so negative values load without error, unlike the uint columns,
			// which throw OverflowException on negatives.
			PlayOrder = Convert.ToInt32(dict["play_order"]);
		}
	}
}
