/*
 * Records one tutorial's progress, a Process step and a Count. Init reads them from the
 * dictionary, or the tutorialID constructor creates them fresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserTutorialDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserTutorialDataEntry() {}

		public UserTutorialDataEntry(IDictionary dict) : base(dict) {}

		// A tutorial not yet begun stands at its first process (TutorialProcessManager counts them from 1).
		public UserTutorialDataEntry(uint tutorialID) { ID = tutorialID; TutorialID = tutorialID; Process = 1; }

		public int Count { get; set; }

		public uint Process { get; set; }

		/// <summary>
		/// Only the constructors and Init set TutorialID; the tutorialID constructor also uses it
		/// as the entry's ID.
		/// </summary>
		public uint TutorialID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			TutorialID = Convert.ToUInt32(dict["tutorial_id"]);
			Count = Convert.ToInt32(dict["count"]);
			Process = Convert.ToUInt32(dict["process"]);
		}
	}
}
