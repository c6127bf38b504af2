/*
 * Joins the master records for one NPC war field with the player's saved progress, and moves that
 * progress forward as battles and war fields are cleared. Most getters read the war field master
 * entry or the reward models passed in by the builder. Clear calls and SetupForNextWarField change
 * the shared UserNPCWarFieldDataEntry that sits inside userNPCWarFieldModel. Choosing the next war
 * field works in two steps. FindNextWarFieldID picks the ID, possibly skipping cleared ranges.
 * CalculateTotalAreaCount then rebuilds the cleared-area total from the range the player has just
 * entered.
 */
using System;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.Item;
using Landetix.Model.WarField.Loot;
using Landetix.Model.Scenario;

namespace Landetix.Model.NPCWarField
{
  public class NPCWarFieldModel
  {
    public const int DisplayMaxAreaCount = 9999;
	
    private WarFieldMasterEntry warFieldMaster;
    private NPCWarFieldMasterEntry npcWarFieldMaster;
    /// <summary>
    /// Wraps the player's saved entry; the clear and setup methods below write through it, so
    /// changes show up in every model that holds the same entry.
    /// </summary>
    private UserNPCWarFieldModel userNPCWarFieldModel;
  	private GiftBundleListModel firstTimeClearReward;
    private GiftBundleListModel lootCandidates;
    private WarFieldBattleLottery clearRewardLottery;
    private WarFieldBattleLottery evaluationRewardLottery;
    private WarFieldBattleLottery luckBonusRewardLottery;
  	private TimeLimitationSetModel timeLimitationSetModel;

    public NPCWarFieldModel(WarFieldMasterEntry warFieldMaster, NPCWarFieldMasterEntry npcWarFieldMaster, UserNPCWarFieldModel userNPCWarFieldModel, GiftBundleListModel lootCandidates, WarFieldBattleLottery clearRewardLottery, WarFieldBattleLottery evaluationRewardLottery, GiftBundleListModel firstTimeClearReward, WarFieldBattleLottery luckBonusRewardLottery, TimeLimitationSetModel timeLimitationSetModel)
    {
      this.warFieldMaster = warFieldMaster;
      this.npcWarFieldMaster = npcWarFieldMaster;
      this.userNPCWarFieldModel = userNPCWarFieldModel;
      this.lootCandidates = lootCandidates;
      this.clearRewardLottery = clearRewardLottery;
      this.evaluationRewardLottery = evaluationRewardLottery;
      this.firstTimeClearReward = firstTimeClearReward;
      this.luckBonusRewardLottery = luckBonusRewardLottery;
      this.timeLimitationSetModel = timeLimitationSetModel;
    }

    public uint ID
    {
      get { return this.warFieldMaster.ID; }
    }

    public uint ScenarioID
    {
      get { return this.warFieldMaster.ScenarioID; }
    }

    public string Title
    {
      get { return this.warFieldMaster.Title; }
    }

    public uint NeedStamina
    {
      get { return this.warFieldMaster.Energy; }
    }

    public uint HonorPoint1
    {
      get { return this.warFieldMaster.HonorPoint1; }
    }

    public uint HonorPoint2
    {
        get { return this.warFieldMaster.HonorPoint2; }
    }

    public uint RewardMoney
    {
        get { return this.warFieldMaster.RewardMoney; }
    }

    public uint RewardMaterial
    {
        get { return this.warFieldMaster.RewardMaterial; }
    }

    public uint ScenarioOpeningID
    {
        get { return this.warFieldMaster.ScenarioOpeningID; }
    }

    public bool IsLoopMapCleared
    {
        get { return this.userNPCWarFieldModel.IsLoopWarFieldCleared; }
    }

    public string WinConditionText
    {
        get { return this.warFieldMaster.WinConditionText; }
    }

    public GiftBundleListModel FirstTimeClearReward
    {
		get { return this.firstTimeClearReward; }
    }

    public GiftBundleListModel LootCandidates
    {
        get { return this.lootCandidates; }
    }

    public WarFieldBattleLottery ClearRewardLottery
    {
        get { return this.clearRewardLottery; }
    }

    public WarFieldBattleLottery EvaluationRewardLottery
    {
        get { return this.evaluationRewardLottery; }
    }

    public WarFieldBattleLottery LuckBonusRewardLottery
    {
        get { return this.luckBonusRewardLottery; }
    }

    public bool HasTimeLimitation
    {
      get { return timeLimitationSetModel.HasTimeLimitation(); }
    }

    public uint LuckBonusNum
    {
      // An unset luck bonus count reads as 0, so callers never handle null.
      get { return warFieldMaster.LuckBonusNum == null ? 0 : warFieldMaster.LuckBonusNum.Value; }
    }

    public NPCWarFieldMasterEntry NPCWarFieldMaster
    {
      get { return this.npcWarFieldMaster; }
    }

    public uint GetClearHonorPoint()
    {
      // Only HonorPoint1 counts toward the clear reward; HonorPoint2 is not used here.
      return this.HonorPoint1;
    }

    public void ClearBattle()
    {
      // Adds exactly one to TotalClearArea per call, so call it once per cleared area.
      this.userNPCWarFieldModel.AreaClear();
    }

    public void ClearLoopWarField()
    {
      this.userNPCWarFieldModel.ClearLoopWarField();
    }

    /// <summary>
    /// Moves the saved progress to the next war field. Staying in the same range restarts the area
    /// at 0 and keeps the running total. Entering a new range restores that range's saved area and
    /// recomputes the total.
    /// </summary>
    public void SetupForNextWarField()
    {
      this.userNPCWarFieldModel.WarFieldID = FindNextWarFieldID();
      NPCWarFieldMasterEntry nextWarFieldMaster = GetNPCWarFieldMaster(this.userNPCWarFieldModel.WarFieldID);

      if(nextWarFieldMaster.Range == this.npcWarFieldMaster.Range)
      {
        // Same range: the new war field starts from its first area, and the cleared-area total
        // carries over unchanged.
        this.userNPCWarFieldModel.userNPCWarFieldDataEntry.AreaID = 0;
        this.userNPCWarFieldModel.userNPCWarFieldDataEntry.SetCurrentProgressMap(
          nextWarFieldMaster.Range,
          nextWarFieldMaster.WarFieldID,
          this.userNPCWarFieldModel.userNPCWarFieldDataEntry.AreaID,
          this.userNPCWarFieldModel.userNPCWarFieldDataEntry.TotalClearArea,
          0);
      }
      else
      {
        // Different range: resume at the area saved for that range, which may be one the player
        // left earlier.
        this.userNPCWarFieldModel.userNPCWarFieldDataEntry.AreaID = this.userNPCWarFieldModel.userNPCWarFieldDataEntry.GetCurrentAreaIDByRange(nextWarFieldMaster.Range);
        this.userNPCWarFieldModel.userNPCWarFieldDataEntry.TotalClearArea = CalculateTotalAreaCount();
        this.userNPCWarFieldModel.userNPCWarFieldDataEntry.SetCurrentProgressMap(
          nextWarFieldMaster.Range,
          nextWarFieldMaster.WarFieldID,
          this.userNPCWarFieldModel.userNPCWarFieldDataEntry.AreaID,
          this.userNPCWarFieldModel.userNPCWarFieldDataEntry.TotalClearArea,
          0);
      }
    }

    public static NPCWarFieldMasterEntry GetNPCWarFieldMaster(uint warFieldID)
    {
      NPCWarFieldMaster warFieldMaster = DaoFacade.GetDao<NPCWarFieldMaster>();
      return warFieldMaster.FindByWarFieldID(warFieldID);
    }

    // Everytime calculate
    private uint CalculateTotalAreaCount()
    {
      uint userCurrentWarFieldId = this.userNPCWarFieldModel.userNPCWarFieldDataEntry.WarFieldID;
      Range userCurrentRange = (Range)GetNPCWarFieldMaster(userCurrentWarFieldId).Range;

      uint totalClearedArea = this.userNPCWarFieldModel.userNPCWarFieldDataEntry.GetCurrentClearCountByRange((uint)userCurrentRange);
      if (totalClearedArea > 0) {
        return totalClearedArea;
      }

      if ((int)userCurrentRange > 1) {
        uint clearCurrentRange = (uint)userCurrentRange - 1;
        for (int i = 1; i <= clearCurrentRange; i++) {
          // A new range model is built for each lower range on every call, so each step reloads
          // master data.
          NPCWarFieldRangeModel npcWarFieldRangeModel = new NPCWarFieldRangeModelBuilder().BuildByRange(this.ScenarioID, (Range)i);
          totalClearedArea += npcWarFieldRangeModel.GetTotalEnemyAreaCount();
        }
      }
      return totalClearedArea;
    }

    /// <summary>
    /// Follows NextWarFieldID when the next entry stays in the current range. Otherwise it scans
    /// from the next range up to range 4 and stops at the first range not yet cleared. There it
    /// uses the war field saved for that range, or the range's first war field when nothing is
    /// saved (0). It returns 0 when every scanned range is cleared. Example: current range 1, next
    /// entry in range 2, range 2 cleared, range 3 not cleared with nothing saved, so the result is
    /// the first war field of range 3.
    /// </summary>
    uint FindNextWarFieldID()
    {
      uint nextWarFieldId = this.npcWarFieldMaster.NextWarFieldID;
      NPCWarFieldMasterEntry nextWarFieldMaster = GetNPCWarFieldMaster(nextWarFieldId);

      if (this.npcWarFieldMaster.Range == nextWarFieldMaster.Range)
      {
        return nextWarFieldId;
      }
      
      uint nextRangeNum = nextWarFieldMaster.Range;
      uint warFieldId = 0;

      for (uint range = nextRangeNum; range <= 4; range++)
      {
        bool rangeClear = this.userNPCWarFieldModel.userNPCWarFieldDataEntry.IsRangeCleared(range);
        if (rangeClear == false)
        {
          var id = (this.userNPCWarFieldModel.userNPCWarFieldDataEntry.GetCurrentWarFieldIDByRange (range));
          warFieldId = id > 0 ? id : GetFirstWarFieldIDByRange(range);
            
          break;
        }
      }

      return warFieldId;
    }

    uint GetFirstWarFieldIDByRange(uint range)
    {
      // Looks up the first war field by this model's scenario, so the result always belongs to the
      // same scenario.
      NPCWarFieldMaster warFieldMaster = DaoFacade.GetDao<NPCWarFieldMaster>();
      NPCWarFieldMasterEntry npcWarFieldMaster = warFieldMaster.FindFirstWarFieldByRange(this.ScenarioID, range);
      return npcWarFieldMaster.WarFieldID;
    }
  }
}
