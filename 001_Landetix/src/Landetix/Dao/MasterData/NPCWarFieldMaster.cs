using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class NPCWarFieldMaster : TeldaRel.Transaction.ImmutableDaoBase<NPCWarFieldMasterEntry>
	{
		public NPCWarFieldMaster(IList list) : base(list) {}
		public NPCWarFieldMaster(IDictionary dict) : base(dict) {}

		public List<NPCWarFieldMasterEntry> FindByScenarioIDAndRange(uint arg0, uint arg1)
		{
			return GetAllMatchedEntry<NPCWarFieldMasterEntry>(e => e.ScenarioID == arg0 && e.Range == arg1);
		}

		public NPCWarFieldMasterEntry FindByWarFieldID(uint arg0)
		{
			return GetFirstMatchedEntry<NPCWarFieldMasterEntry>(e => e.WarFieldID == arg0);
		}

		public NPCWarFieldMasterEntry FindFirstWarFieldByRange(uint scenarioID, uint range)
		{
			// The first war field of a range is the one no other war field of that range leads to.
			List<NPCWarFieldMasterEntry> entries = FindByScenarioIDAndRange(scenarioID, range);
			return entries.Find(e => !entries.Exists(other => other.NextWarFieldID == e.WarFieldID));
		}

		public NPCWarFieldMasterEntry GetFirstWarField(uint scenarioID)
		{
			NPCWarFieldMasterEntry first = null;
			foreach (NPCWarFieldMasterEntry entry in GetAllMatchedEntry<NPCWarFieldMasterEntry>(e => e.ScenarioID == scenarioID))
			{
				if (first == null || entry.Range < first.Range)
				{
					first = FindFirstWarFieldByRange(scenarioID, entry.Range);
				}
			}
			return first;
		}

	}
}
