/*
 * Reads one tutorial row: an id plus its steps. Each step is built as a TutorialProcess from one
 * dictionary in the processes list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class TutorialMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public TutorialMasterEntry() {}

		public TutorialMasterEntry(IDictionary dict) : base(dict) {}

		public List<TutorialProcess> Processes { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Processes = new List<TutorialProcess>();
			// processes must be a list of dictionaries. A null value makes foreach throw
			// NullReferenceException, and a non-list throws InvalidCastException. Steps keep the
			// list's order and are not sorted by No.
			foreach (IDictionary process in (IList)dict["processes"])
			{
				Processes.Add(new TutorialProcess(process));
			}
		}
	}
}
