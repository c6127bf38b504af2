/*
 * Loads every master record for one scenario range and packs it into an NPCWarFieldRangeModel. It
 * fetches the range's war field entries first and collects their IDs. Those IDs then key two maps,
 * one for areas and one for enemy units, plus a single query for all their reward entries. The
 * model works only on this snapshot and makes no further lookups.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Model.NPCWarField;

namespace Landetix.Model.NPCWarField
{
  public class NPCWarFieldRangeModelBuilder
  {
    public NPCWarFieldRangeModelBuilder()
    {
    }

    public NPCWarFieldRangeModel BuildByRange(uint scenarioID, Range range)
    {
      NPCWarFieldMaster npcWarFieldMaster = DaoFacade.GetDao<NPCWarFieldMaster>();
      List<NPCWarFieldMasterEntry> npcWarFieldMasters =
        npcWarFieldMaster.FindByScenarioIDAndRange(scenarioID, (uint)range);

      List<uint> warFieldIDs = new List<uint>();
      // The ID list is reused as the key set for both maps and for the reward query, so all three
      // cover exactly the same war fields.
      npcWarFieldMasters.ForEach(delegate(NPCWarFieldMasterEntry npcWarField) { warFieldIDs.Add(npcWarField.WarFieldID); });

      WarFieldAreaMaster warFieldAreaMaster = DaoFacade.GetDao<WarFieldAreaMaster>();
      Dictionary<uint, List<WarFieldAreaMasterEntry>> warFieldAreaMastersMap =
        new Dictionary<uint, List<WarFieldAreaMasterEntry>>();
      foreach (uint warFieldID in warFieldIDs)
      {
        // Dictionary.Add throws if two entries in the range share a WarFieldID.
        warFieldAreaMastersMap.Add(warFieldID, warFieldAreaMaster.FindAllByWarFieldID(warFieldID));
      }

      WarFieldEnemyUnitMaster warFieldEnemyUnitMaster = DaoFacade.GetDao<WarFieldEnemyUnitMaster>();
      Dictionary<uint, List<WarFieldEnemyUnitMasterEntry>> warFieldEnemyUnitMastersMap =
        new Dictionary<uint, List<WarFieldEnemyUnitMasterEntry>>();
      foreach (uint warFieldID in warFieldIDs)
      {
        warFieldEnemyUnitMastersMap.Add(warFieldID, warFieldEnemyUnitMaster.FindAllByWarFieldID(warFieldID));
      }

      NPCWarFieldRewardMaster rewardMaster = DaoFacade.GetDao<NPCWarFieldRewardMaster>();
      // Rewards for all war fields come from one call; the model separates them by WarFieldID when
      // needed.
      List<NPCWarFieldRewardMasterEntry> npcWarFieldRewardMasters = rewardMaster.FindAllByWarFieldIDs(warFieldIDs);

      NPCWarFieldRangeModel npcWarFieldRangeModel = new NPCWarFieldRangeModel(range, npcWarFieldMasters,
        warFieldAreaMastersMap, warFieldEnemyUnitMastersMap, npcWarFieldRewardMasters);

      return npcWarFieldRangeModel;
    }
  }
}
