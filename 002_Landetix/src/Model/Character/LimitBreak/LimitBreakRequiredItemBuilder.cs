/*
 * Finds the material requirement for a limit break. It takes the rows for a required-item group
 * from LimitBreakRequiredItemMaster, picks the row whose Level equals the character's limit break
 * level and wraps it in a LimitBreakRequiredItemModel.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character.LimitBreak
{
	public class LimitBreakRequiredItemBuilder
	{
		public LimitBreakRequiredItemModel BuildByMaster(LimitBreakRequiredItemMasterEntry limitBreakRequiredItemMaster)
		{
			return new LimitBreakRequiredItemModel(limitBreakRequiredItemMaster);
		}

		public LimitBreakRequiredItemModel BuildByGroupIDAndLimitBreakLevel(uint requiredItemGroupID, uint limitBreakLevel)
		{
			LimitBreakRequiredItemMaster dao = DaoFacade.GetDao<LimitBreakRequiredItemMaster>();
			List<LimitBreakRequiredItemMasterEntry> groupEntries = dao.FindByGroupID(requiredItemGroupID);
			if (groupEntries == null || groupEntries.Count == 0)
			{
				throw new KeyNotFoundException(string.Format("RequiredItemGroupID {0} is not found in LimitBreakRequiredItemMaster.", requiredItemGroupID));
			}
			LimitBreakRequiredItemMasterEntry limitBreakRequiredItemMasterEntry = groupEntries.Find((LimitBreakRequiredItemMasterEntry entry) => entry.Level == limitBreakLevel);
			// A missing group and a missing level throw with different messages. A group with
			// levels 0 to 2 that is asked for level 3 passes the first check and fails this one.
			if (limitBreakRequiredItemMasterEntry == null)
			{
				throw new KeyNotFoundException(string.Format("RequiredItemGroupID {0} Level {1} is not found in LimitBreakRequiredItemMaster.", requiredItemGroupID, limitBreakLevel));
			}
			return this.BuildByMaster(limitBreakRequiredItemMasterEntry);
		}
	}
}
