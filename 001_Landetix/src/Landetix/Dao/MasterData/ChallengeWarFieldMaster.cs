/*
 * Holds the challenge war field rows and adds FindUnendedByTimestamp, which collects every row
 * whose closing time lies after a given timestamp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ChallengeWarFieldMaster : TeldaRel.Transaction.ImmutableDaoBase<ChallengeWarFieldMasterEntry>
	{
		public ChallengeWarFieldMaster(IList list) : base(list) {}
		public ChallengeWarFieldMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// The test is strict and ignores OpenedAt. With ClosedAt 100, timestamp 99 matches and 100
		/// does not, and rows that have not opened yet are included.
		/// </summary>
		public List<ChallengeWarFieldMasterEntry> FindUnendedByTimestamp(long timestamp)
		{
			return GetAllMatchedEntry<ChallengeWarFieldMasterEntry>(e => timestamp < e.ClosedAt);
		}

	}
}
