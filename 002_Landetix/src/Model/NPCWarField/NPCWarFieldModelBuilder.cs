/*
 * Builds an NPCWarFieldModel from one war field master entry. It gathers the matching NPC entry,
 * the player's progress, the loot and first-clear gift bundles, three reward lotteries and the
 * scenario's time limits. The ID overload only finds the master entry and then takes the same
 * path. Building also has a side effect: the user progress step inserts a new progress entry when
 * the scenario has none yet.
 */
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.Item;
using Landetix.Model.WarField.Loot;
using Landetix.Model.Scenario;

namespace Landetix.Model.NPCWarField
{
  public class NPCWarFieldModelBuilder
  {
    public NPCWarFieldModelBuilder()
    {
    }

    public NPCWarFieldModel BuildByWarFieldID(uint warFieldID)
    {
      // The master table is fetched from the heap by its type name, and entries are keyed by the
      // ID as a string.
      WarFieldMaster warFieldMaster =
        (WarFieldMaster)TeldaRel.Transaction.HeapManager.Get(typeof(WarFieldMaster).ToString());
      WarFieldMasterEntry warFieldMasterEntry = (WarFieldMasterEntry)warFieldMaster.GetEntry(warFieldID.ToString());
      return this.BuildByWarFieldMaster(warFieldMasterEntry);
    }

    public NPCWarFieldModel BuildByWarFieldMaster(WarFieldMasterEntry warFieldMasterEntry)
    {
      // Creates and stores a progress entry starting at this war field if the player has none for
      // the scenario; otherwise the existing progress is reused unchanged.
      UserNPCWarFieldModel userNPCWarFieldModel =
        new UserNPCWarFieldBuilder().BuildByScenarioID(warFieldMasterEntry.ScenarioID, warFieldMasterEntry.ID);
      NPCWarFieldMaster npcWarFieldMaster =
        (NPCWarFieldMaster)TeldaRel.Transaction.HeapManager.Get(typeof(NPCWarFieldMaster).ToString());
      // Takes the first NPC entry whose WarFieldID equals this master's ID; later duplicates are
      // ignored.
      NPCWarFieldMasterEntry npcWarFieldMasterEntry =
        npcWarFieldMaster.GetFirstMatchedEntry<NPCWarFieldMasterEntry>(delegate(NPCWarFieldMasterEntry npcWarField)
      {
        return npcWarField.WarFieldID == warFieldMasterEntry.ID;
      });

      GiftBundleListModelBuilder giftBundleListModelBuilder = new GiftBundleListModelBuilder();
      var lt = giftBundleListModelBuilder.BuildByGiftIDs(warFieldMasterEntry.LootCandidates);

      WarFieldBattleLotteryBuilder lotteryBuilder = new WarFieldBattleLotteryBuilder();

      var cr = lotteryBuilder.BuildByLotID(warFieldMasterEntry.ClearReward);
      var er = lotteryBuilder.BuildByLotID(warFieldMasterEntry.EvaluationReward);
      var lr = lotteryBuilder.BuildByLotID(warFieldMasterEntry.LuckBonusReward);

      // Stays null when the master has no first-time clear reward, so FirstTimeClearReward can
      // return null.
      GiftBundleListModel ftcr = null;
      if (warFieldMasterEntry.FirstTimeClearReward.HasValue)
        ftcr = giftBundleListModelBuilder.BuildByGiftID(warFieldMasterEntry.FirstTimeClearReward.Value);

      TimeLimitationSetModel timeLimitationSetModel =
        new TimeLimitationSetModelBuilder().BuildByScenarioID(warFieldMasterEntry.ScenarioID);
      // The arguments are matched by position: loot, clear, evaluation, first-time reward, then
      // luck bonus, in the constructor's parameter order. Swapping two of them would swap the
      // rewards.
      NPCWarFieldModel npcWarFieldModel = new NPCWarFieldModel(warFieldMasterEntry, npcWarFieldMasterEntry,
        userNPCWarFieldModel, lt, cr, er, ftcr, lr, timeLimitationSetModel);
      return npcWarFieldModel;
    }
  }
}
