/*
 * Holds all NPC war field master data for one range of a scenario and answers questions about it.
 * The war field entries are linked into a chain by NextWarFieldID. The head is the entry that no
 * other entry points to, and the chain is cut short at any war field that has reward entries. Area
 * counts include only areas with at least one enemy unit, so empty areas are never counted toward
 * progress. The maps are keyed by war field ID and filled by the range builder.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Model.NPCWarField;

namespace Landetix.Model.NPCWarField
{
  public class NPCWarFieldRangeModel
  {
    public NPCWarFieldRangeModel(Range range, List<NPCWarFieldMasterEntry> npcWarFieldMasters, Dictionary<uint, List<WarFieldAreaMasterEntry>> warFieldAreaMastersMap, Dictionary<uint, List<WarFieldEnemyUnitMasterEntry>> warFieldEnemyUnitMastersMap, List<NPCWarFieldRewardMasterEntry> npcWarFieldRewardMasters)
    {
      this.Range = range;
      this.NPCWarFieldMasters = npcWarFieldMasters;
      this.WarFieldAreaMastersMap = warFieldAreaMastersMap;
      this.WarFieldEnemyUnitMastersMap = warFieldEnemyUnitMastersMap;
      this.NPCWarFieldRewardMasters = npcWarFieldRewardMasters;
    }

    public Range Range { get; private set; }
    public List<NPCWarFieldMasterEntry> NPCWarFieldMasters { get; private set; }
    public Dictionary<uint, List<WarFieldAreaMasterEntry>> WarFieldAreaMastersMap { get; private set; }
    public Dictionary<uint, List<WarFieldEnemyUnitMasterEntry>> WarFieldEnemyUnitMastersMap { get; private set; }
    public List<NPCWarFieldRewardMasterEntry> NPCWarFieldRewardMasters { get; private set; }

    public List<uint> GetWarFieldIds()
    {
      List<uint> warFieldIds = new List<uint>();
      this.NPCWarFieldMasters.ForEach(delegate(NPCWarFieldMasterEntry npcWarField) { warFieldIds.Add(npcWarField.WarFieldID); });
      return warFieldIds;
    }

    /// <summary>
    /// Searches the enemy units of every war field in the range, not just one. The result is
    /// correct only because area IDs tell the areas apart.
    /// </summary>
    public List<WarFieldEnemyUnitMasterEntry> GetEnemyUnitsByArea(uint areaID)
    {
      List<WarFieldEnemyUnitMasterEntry> enemyUnits = new List<WarFieldEnemyUnitMasterEntry>();
      foreach (List<WarFieldEnemyUnitMasterEntry> enemyUnitsOfMap in this.WarFieldEnemyUnitMastersMap.Values)
      {
        foreach (WarFieldEnemyUnitMasterEntry enemyUnit in enemyUnitsOfMap)
        {
          if (enemyUnit.WarFieldAreaID == areaID)
          {
            enemyUnits.Add(enemyUnit);
          }
        }
      }
      return enemyUnits;
    }

    /// <summary>
    /// Finds the head of the chain: the entry whose ID is not the NextWarFieldID of any entry.
    /// Example: A→B, B→C, C→0 gives next IDs {B, C, 0}, so A is the head. Throws when no entry
    /// qualifies, as with a closed loop of IDs.
    /// </summary>
    public uint GetFirstWarFieldID()
    {
      List<uint> nextWarFieldIDs = new List<uint>();
      this.NPCWarFieldMasters.ForEach(delegate(NPCWarFieldMasterEntry npcWarField) { nextWarFieldIDs.Add(npcWarField.NextWarFieldID); });

      NPCWarFieldMasterEntry firstWarField = this.NPCWarFieldMasters.Find(
        delegate(NPCWarFieldMasterEntry npcWarField) { return !nextWarFieldIDs.Contains(npcWarField.WarFieldID); }
      );

      if (firstWarField == null)
      {
        throw new Exception("first warfield is not found");
      }
      return firstWarField.WarFieldID;
    }

    /// <summary>
    /// Returns 0 for an ID not in this range, and also for a war field that has reward entries,
    /// which ends the walk in GetSortedWarFieldIDsUntilRangeReward.
    /// </summary>
    public uint GetNextWarFieldID(uint warFieldID)
    {
      NPCWarFieldMasterEntry warfield = this.NPCWarFieldMasters.Find(
        delegate(NPCWarFieldMasterEntry npcWarField) { return npcWarField.WarFieldID == warFieldID; }
      );
      if (warfield == null)
      {
        return 0;
      }

      if (this.GetNPCWarFieldRewardMastersByWarFieldID(warfield.WarFieldID).Count > 0)
      {
        return 0;
      }

      return warfield.NextWarFieldID;
    }

    /// <summary>
    /// Walks the chain from its head. The war field that carries a reward is still included,
    /// because it is added before its next ID comes back as 0. Example: A→B→C with a reward on B
    /// gives [A, B].
    /// </summary>
    public List<uint> GetSortedWarFieldIDsUntilRangeReward()
    {
      List<uint> warFieldIDs = new List<uint>();
      uint warFieldID = this.GetFirstWarFieldID();
      warFieldIDs.Add(warFieldID);

      while ((warFieldID = this.GetNextWarFieldID(warFieldID)) > 0)
      {
        warFieldIDs.Add(warFieldID);
      }
      return warFieldIDs;
    }

    public uint GetEnemyAreaCountUntilRangeReward()
    {
      return this.GetEnemyAreaCountByWarFieldIDs(this.GetSortedWarFieldIDsUntilRangeReward());
    }

    /// <summary>
    /// Counts over every war field in the range, ignoring chain order and reward stops.
    /// </summary>
    public uint GetTotalEnemyAreaCount()
    {
      uint totalAreaCount = 0;
      foreach (uint warFieldID in this.GetWarFieldIds())
      {
        totalAreaCount += this.GetEnemyAreaCount(warFieldID);
      }
      return totalAreaCount;
    }

    public uint GetEnemyAreaCountByWarFieldIDs(List<uint> warFieldIDs)
    {
      uint totalAreaCount = 0;
      foreach (uint warFieldID in warFieldIDs)
      {
        totalAreaCount += this.GetEnemyAreaCount(warFieldID);
      }
      return totalAreaCount;
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for an ID outside this range. Each area
    /// also scans all enemy units, so the cost grows with areas × units.
    /// </summary>
    public uint GetEnemyAreaCount(uint warFieldID)
    {
      uint count = 0;
      List<WarFieldAreaMasterEntry> warFieldAreaMaster = this.WarFieldAreaMastersMap[warFieldID];
      warFieldAreaMaster.ForEach(delegate(WarFieldAreaMasterEntry area)
      {
        if (this.GetEnemyUnitsByArea(area.ID).Count > 0)
        {
          count++;
        }
      });
      return count;
    }

    public List<WarFieldAreaMasterEntry> GetEnemyAreaMasters(uint warFieldID)
    {
      List<WarFieldAreaMasterEntry> warFieldAreaMasters = new List<WarFieldAreaMasterEntry>();
      this.WarFieldAreaMastersMap[warFieldID].ForEach(delegate(WarFieldAreaMasterEntry area)
      {
        if (this.GetEnemyUnitsByArea(area.ID).Count > 0)
        {
          warFieldAreaMasters.Add(area);
        }
      });
      return warFieldAreaMasters;
    }

    public List<NPCWarFieldRewardMasterEntry> GetNPCWarFieldRewardMastersByWarFieldID(uint warFieldID)
    {
      return NPCWarFieldRewardMasters.FindAll(
        delegate(NPCWarFieldRewardMasterEntry reward) { return reward.WarFieldID == warFieldID; }
      );
    }
  }
}
