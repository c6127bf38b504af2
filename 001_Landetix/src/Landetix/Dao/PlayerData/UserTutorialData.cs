/*
 * Holds the player's tutorial records and looks them up by tutorial ID. FindByTutorialID returns
 * the first entry whose TutorialID matches, so any later entry with the same ID is never returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserTutorialData : TeldaRel.Transaction.MutableDaoBase<UserTutorialDataEntry>
	{
		public UserTutorialData(IList list) : base(list) {}
		public UserTutorialData(IDictionary dict) : base(dict) {}

		public UserTutorialDataEntry FindByTutorialID(uint tutorialID)
		{
			return GetFirstMatchedEntry<UserTutorialDataEntry>(e => e.TutorialID == tutorialID);
		}

	}
}
